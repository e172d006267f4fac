/*
 * Tilts a part 15 degrees about its x axis when activated and back when deactivated. It turns at
 * 180 degrees per second in Update, swaps its material once the target rotation is reached, and
 * then stays idle until the next call.
 */
using UnityEngine;
using DG.Tweening;

public class LevelFinishActivatorPart : MonoBehaviour
{
    public Material materialActivated;
    public Material materialDeactivated;
    /// <summary>
    /// Stays true until the first activate or deactivate call captures the starting rotation, so
    /// Update does nothing before that.
    /// </summary>
    private bool init = true;
    private float speed = 180f;
    private Quaternion initRotation;
    private bool activated = false;
    private MeshRenderer renderer;
    private bool dormant = true;


    void Start()
    {
        renderer = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        if (init)
        {
            return;
        }

        if (dormant)
        {
            return;
        }

        float amount = Time.deltaTime * speed;

        if (activated)
        {
            // Example: the 15 degree tilt at 180 degrees per second takes about 0.083 seconds,
            // roughly five frames at 60 fps.
            if (transform.rotation != initRotation * Quaternion.Euler(15, 0, 0))
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, initRotation * Quaternion.Euler(15, 0, 0), amount);
            }
            else
            {
                renderer.material = materialActivated;
                dormant = true;
            }
        }
        else
        {
            if (transform.rotation != initRotation)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, initRotation, amount);
            }
            else
            {
                renderer.material = materialDeactivated;
                dormant = true;
            }
        }
    }

    private void DoInit()
    {
        if(init)
        {
            initRotation = transform.rotation;
            init = false;
        }
    }

    public void ActivatePartDelayed(float delay)
    {
        // Invoke looks the method up by its name string, so renaming ActivatePart stops delayed
        // activation.
        Invoke("ActivatePart", delay);
    }

    public void ActivatePart()
    {
        DoInit();
        activated = true;
        dormant = false;
    }

    public void DeactivatePart()
    {
        DoInit();
        activated = false;
        dormant = false;
    }
}
