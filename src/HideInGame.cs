/*
 * Deactivates its own game object during Awake, so the object is hidden once the scene runs.
 */
using UnityEngine;

public class HideInGame : MonoBehaviour
{
    void Awake () {
        gameObject.SetActive(false);
    }
}
