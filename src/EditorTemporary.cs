/*
 * Destroys its GameObject unless it is in the editor outside play mode, in Start or, with
 * lateDestroy set, on the first Update.
 */
using UnityEngine;

public class EditorTemporary : MonoBehaviour{
	public bool lateDestroy;

	bool firstUpdate = true;

	void Start(){
		if(!lateDestroy){
			DestroyIfNotEditor();
		}
	}

	void Update(){
		if(firstUpdate){
			if(lateDestroy){
				DestroyIfNotEditor();
			}
			firstUpdate = false;
		}
	}

	void DestroyIfNotEditor(){
		if(!Application.isEditor || Application.isPlaying){
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
