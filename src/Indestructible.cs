using UnityEngine;

public class Indestructible : MonoBehaviour
{
	// is additional suffix that is concatenated at the end of this game objects name for duplication check
	private string suffix = "_INDESTRUCTIBLE_";

	// Use this for initialization
	private void Start ()
	{
		// if already existing, destroy this game object
		if (GameObject.Find (GetGameObjectBaseName () + suffix)) {
			Destroy (gameObject);
			return;
		}

		// if not existing, say DontDestroyOnLoad and rename this game object
		DontDestroyOnLoad (gameObject);
		gameObject.name = GetGameObjectBaseName () + suffix;
	}
	
	// Update is called once per frame
	private void Update ()
	{
		
	}

	/**
	 * returns the name of this game object without the indestructible suffix
	 */
	private string GetGameObjectBaseName ()
	{
		return this.gameObject.name.Replace (suffix, string.Empty);
	}
}
