using UnityEngine;

// A bullet ball shot by a bullet ball spawner: it flies in a straight line from start to end at a constant
// speed (a kinematic body that pushes the ball it hits) and is removed when it arrives or the world resets.
// With startClip it stays unseen until it has passed the start clip plane (the cannon's mouth).
public class BulletBall : MonoBehaviour {

    //====================
    // Inspector fields
    //====================

    [HideInInspector]
    public bool startClip;
    // Plane (normal.xyz, offset): points with normal·p + offset >= 0 are past it
    [HideInInspector]
    public Vector4 startClipPlaneCoef;

    //====================
    // Private fields
    //====================

    private Vector3 currentPosition;
    private Vector3 endPosition;
    private float speed;
    private bool worldSpace;
    private bool isMoving;

    private Rigidbody rigidbody;
    private Renderer renderer;

    //====================
    // MonoBehaviour events
    //====================

    void Awake () {
        rigidbody = GetComponent<Rigidbody>();
        renderer = GetComponent<Renderer>();
        EventManager.WorldResetEvent += OnWorldReset;
    }

    void OnDestroy () {
        EventManager.WorldResetEvent -= OnWorldReset;
    }

    void OnWorldReset () {
        isMoving = false;
        Destroy(gameObject);
    }

    void FixedUpdate () {
        // Stop it while on loading screen
        if (Time.fixedDeltaTime < 0.001f) return;

        if (!isMoving) return;

        currentPosition = Vector3.MoveTowards(currentPosition, endPosition, speed * Time.fixedDeltaTime);
        Vector3 position = ToWorld(currentPosition);
        if (rigidbody != null) {
            rigidbody.MovePosition(position);
        } else {
            transform.position = position;
        }
        UpdateClip(position);

        if (currentPosition == endPosition) {
            isMoving = false;
            Destroy(gameObject);
        }
    }

    //====================
    // Methods
    //====================

    // Start and end are world positions when worldSpace is true, else local to the bullet's parent (the spawner)
    public void Shot (Vector3 start, Vector3 end, float speed, bool worldSpace) {
        this.speed = speed;
        this.worldSpace = worldSpace;
        currentPosition = start;
        endPosition = end;

        Vector3 position = ToWorld(start);
        transform.position = position;
        if (rigidbody != null) {
            rigidbody.isKinematic = true;
        }
        UpdateClip(position);
        isMoving = true;
    }

    private Vector3 ToWorld (Vector3 position) {
        if (worldSpace || transform.parent == null) {
            return position;
        }
        return transform.parent.TransformPoint(position);
    }

    private void UpdateClip (Vector3 position) {
        if (!startClip || renderer == null) return;
        Vector3 normal = new Vector3(startClipPlaneCoef.x, startClipPlaneCoef.y, startClipPlaneCoef.z);
        renderer.enabled = Vector3.Dot(normal, position) + startClipPlaneCoef.w >= 0;
    }
}
