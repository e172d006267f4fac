/*
 * Adds an empty handler to Economy's lives-changed event at Start and removes it on destroy.
 */
using UnityEngine;

public class EconomyTester : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		Economy.LivesChangedEvent += LivesChanged;

	}

	void OnDestroy ()
	{
		Economy.LivesChangedEvent -= LivesChanged;
	}

	private void LivesChanged( int deltaLives)
	{
	}
}
