/*
 * Combines the moving-platform wiring with the slope lock logic for a moving sloped platform. Each
 * edit-mode frame, Refresh first syncs speed, start delay and pause, then fills empty start and
 * finish links from the markers. It then runs the lock modes and stores the angle in the
 * controller's unghiRampa. GetAngle takes its step height from
 * ControllerPlatformMobileSlope.platformMobileSlopeHeight, while both solvers take it from
 * ControllerGeneric.floorHeight.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsPlatformMobileSlope : MonoBehaviour
{
    [HideInInspector]
    public ControllerPlatformMobileSlopeTarget controllerStart;
    [HideInInspector]
    public ControllerPlatformMobileSlopeTarget controllerFinish;
    public float speed = 1;
    public float startDelay;
    public float pause;
    public float angle;
    public bool lockHeight;

    ControllerPlatformMobileSlope controller;

    public bool lockLenght = true;
    /// <summary>
    /// These hold the lock states as last seen; a change between frames triggers a fresh snapshot
    /// of that axis.
    /// </summary>
    bool lockLenghtOld;
    float lockedHeight;
    float lockedLenght;
    bool lockHeightOld = true;
    bool init=true;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        Refresh();
    }

    public void SeteazaUnghiPastrezaInaltimea (float unghi)
    {
        float floorHeight = ControllerGeneric.floorHeight;
        float ipotenuza2 = transform.localScale.y;
        float unghiT3 = (180 - unghi) / 2;

        // This equals floorHeight · tan(unghi / 2). With floorHeight 1, unghi 45 and height 5,
        // hipoL ≈ 0.414, hipoR2 = 4 and the new length is ≈ 4.414.
        float hipoL = floorHeight / Mathf.Tan(unghiT3 * Mathf.Deg2Rad);
        float hipoR2 = (ipotenuza2 - floorHeight) / Mathf.Tan(unghi * Mathf.Deg2Rad);

        float ipotenuza1Length = hipoR2 + hipoL;
        transform.localScale = new Vector3(transform.localScale.x, ipotenuza2, ipotenuza1Length);
    }

    public void SeteazaUnghiPastreazaLungimea (float unghi)
    {
        float floorHeight = ControllerGeneric.floorHeight;
        float ipotenuza1 = transform.localScale.z;
        float unghiT3 = (180 - unghi) / 2;

        float hipoL = floorHeight / Mathf.Tan(unghiT3 * Mathf.Deg2Rad);
        // This reverses the height solver: length 4.414 at 45° with floorHeight 1 gives hipoR1 ≈ 4
        // and height 5.
        float hipoR1 = ipotenuza1 - hipoL;

        float ipotenuza2Length = hipoR1 * Mathf.Tan(unghi * Mathf.Deg2Rad) + floorHeight;
        transform.localScale = new Vector3(transform.localScale.x, ipotenuza2Length, ipotenuza1);
    }

    void Refresh ()
    {
        if (controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerPlatformMobileSlope> ();
            speed = controller.speed;
            startDelay=controller.startDelay;
            pause = controller.pause;
        }
        if (controller != null)
        {
            controller.speed = speed;
            controller.startDelay = startDelay;
            controller.pause = pause;
        }
        // Links are filled only when empty, so a start or finish already set on the controller
        // stays.
        if (controller.start == null && controllerStart != null)
        {
            controller.start = controllerStart.gameObject;
        }
        if (controller.finish == null && controllerFinish != null)
        {
            controller.finish = controllerFinish.gameObject;
        }

        if(init)
        {
            // The first frame adopts the controller's stored angle; with exactly one lock on, the
            // steps below reshape the scale to match it.
            angle = controller.unghiRampa;
            lockLenghtOld = lockLenght;
            lockHeightOld = lockHeight;
            if (lockLenght)
                lockedLenght = transform.localScale.z;
            if (lockHeight)
                lockedHeight = transform.localScale.y;

            init = false;
        }

        if (lockLenghtOld != lockLenght)
        {
            if (lockLenght)
                lockedLenght = transform.localScale.z;
            lockLenghtOld = lockLenght;
        }

        if (lockHeightOld != lockHeight)
        {
            if (lockHeight)
                lockedHeight = transform.localScale.y;
            lockHeightOld = lockHeight;
        }

        // With no lock, the angle is read from the scale. With both locks, the scale is pinned and
        // the angle read back. With a single lock, the angle is clamped to 1..89 so the tangents
        // stay finite, that axis is pinned and the other is solved.
        if (!lockHeight && !lockLenght)
            angle = GetAngle();
        else
            if (lockHeight && lockLenght)
        {
            transform.localScale = new Vector3(transform.localScale.x, lockedHeight, lockedLenght);
            angle = GetAngle();
        }
        else
        if (lockHeight)
        {
            angle = Mathf.Clamp(angle, 1, 89);
            transform.localScale = new Vector3(transform.localScale.x, lockedHeight, transform.localScale.z);
            SeteazaUnghiPastrezaInaltimea(angle);
        }
        else
        if (lockLenght)
        {
            angle = Mathf.Clamp(angle, 1, 89);
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, lockedLenght);
            SeteazaUnghiPastreazaLungimea(angle);
        }

        controller.unghiRampa = angle;
    }

    public float GetAngle()
    {
        float floorHeight = ControllerPlatformMobileSlope.platformMobileSlopeHeight;
        float ipotenuza1 = transform.localScale.z;
        float ipotenuza2 = transform.localScale.y;
        // With step height 1, z 4 and y 5 the diagonal is 5, and the result below is ≈ 36.87° + ≈
        // 11.54° ≈ 48.41°.
        float ipotenuza3 = Mathf.Sqrt(ipotenuza1 * ipotenuza1 + (ipotenuza2 - floorHeight * 2) * (ipotenuza2 - floorHeight * 2));
        // This is NaN when the diagonal is shorter than the step height.
        float catR1 = Mathf.Sqrt(ipotenuza3 * ipotenuza3 - floorHeight * floorHeight);

        float unghi1 = Mathf.Acos(ipotenuza1 / ipotenuza3) * Mathf.Rad2Deg;
        float unghi2 = Mathf.Acos(catR1 / ipotenuza3) * Mathf.Rad2Deg;

        float result = unghi1 + unghi2;
        
        return result;
    }

    public void SetupControllerStart(Object prefab)
    {
        // The prefab must carry ControllerPlatformMobileSlopeTarget; the marker is linked to this
        // platform's RemoteControl before it sets up its own.
        controllerStart = (Instantiate(prefab) as GameObject).GetComponent<ControllerPlatformMobileSlopeTarget>();
        controllerStart.platformRC = GetComponent<RemoteControl>();
        controllerStart.SetupRemoteControl();
    }
    public void SetupControllerFinish(Object prefab)
    {
        controllerFinish = (Instantiate(prefab) as GameObject).GetComponent<ControllerPlatformMobileSlopeTarget>();
        controllerFinish.platformRC = GetComponent<RemoteControl>();
        controllerFinish.SetupRemoteControl();
    }
    public void SetPositionControllerStart(Vector3 pos)
    {
        // Does nothing until the start marker exists.
        if(controllerStart != null)
        {
            controllerStart.remoteControl.SetPosition (pos);
        }
    }
    public void SetPositionControllerFinish(Vector3 pos)
    {
        if(controllerFinish != null)
        {
            controllerFinish.remoteControl.SetPosition (pos);
        }
    }
}
