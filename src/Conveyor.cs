/*
 * Carries bodies resting on a kinematic belt while the belt stays in place, and scrolls its second
 * material's texture to match. It starts once LevelReadyEvent names its own root and recaptures
 * its start state after each world reset.
 */
using UnityEngine;

public class Conveyor : MonoBehaviour
{
	public float speed = 2.0f;

	private bool init = true;

	private new Rigidbody rigidbody;
	private new Renderer renderer;

	private Vector2 textureOffset;

	private Vector3 initialPosition;

	private bool isActive = false;

	private float myTime = -9999;


	void Awake(){
		rigidbody = GetComponent<Rigidbody>();
		renderer = GetComponent<Renderer>();

		LevelController.LevelReadyEvent += OnLevelReady;
		EventManager.WorldResetEvent += OnWorldReset;
	}

	void OnDestroy(){
		LevelController.LevelReadyEvent -= OnLevelReady;
		EventManager.WorldResetEvent -= OnWorldReset;
	}

	void OnLevelReady(Transform levelTransform){
		if(transform.root == levelTransform){
			isActive = true;
		}
	}

	void OnWorldReset(){
		init = true;
	}

	void FixedUpdate(){
		if(Time.fixedDeltaTime < 0.001f){	//incearca sa evite cazul deltaTime cu o valoare stupid de mica pentru care rigidbody.MovePosition lanseaza toata lumea in aer
			return;
		}

		// The first step turns -9999 into -dt and then adds dt, so myTime is 0 there and counts
		// fixed time afterwards, even while inactive.
		if(myTime == -9999){
			myTime = -Time.fixedDeltaTime;
		}
		myTime+=Time.fixedDeltaTime;
		if(!isActive){
			return;
		}

		if(init){
			Initialize();
			init = false;
		}
		if(init){
			return;
		}

		float movement = speed * Time.fixedDeltaTime;
		// With speed 2 and dt 0.02 the body is set 0.04 behind its start and then MovePosition'd
		// back, so it ends where it began while moving forward in the physics step.
		rigidbody.position = initialPosition - transform.forward*movement;
		rigidbody.MovePosition(initialPosition);
		
		textureOffset.x = 0;
		textureOffset.y = textureOffset.y -  Mathf.Abs(movement)/4;
		// Keeps the offset within 0 to 1: 0.005 minus 0.01 wraps to 0.995.
		if(textureOffset.y < 0){
			textureOffset.y+=1;
		}
		renderer.materials[1].SetTextureOffset("_MainTex", textureOffset);
	}

	void Initialize(){
		rigidbody.isKinematic = true;
		textureOffset = renderer.materials[1].GetTextureOffset("_MainTex");
		initialPosition = transform.position;
	}
}
