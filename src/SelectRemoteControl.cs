using UnityEngine;

public class SelectRemoteControl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (Application.isPlaying) {
            Destroy(this);
        }
    }
}
