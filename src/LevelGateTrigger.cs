/*
 * An invisible trigger volume that forwards the ball's enter and stay events to ancestor objects
 * such as LevelEnd, ignoring every other collider.
 */
using UnityEngine;

public class LevelGateTrigger : MonoBehaviour
{
    public bool doClose;

    void Start()
    {
        // Removing the renderer hides the volume in play while it stays visible in the editor.
        Destroy(gameObject.GetComponent<MeshRenderer>());
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject != BallBehaviour.GetInstance().gameObject)
        {
            return;
        }

        gameObject.SendMessageUpwards("OnLevelEndTriggerEnter", SendMessageOptions.DontRequireReceiver);      
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject != BallBehaviour.GetInstance().gameObject)
        {
            return;
        }

        gameObject.SendMessageUpwards("OnLevelEndTriggerStay", SendMessageOptions.DontRequireReceiver);
    }
}
