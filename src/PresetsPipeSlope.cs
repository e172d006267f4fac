/*
 * Runs the floor-slope lock logic for a pipe slope, with the disc size from scale x in place of
 * the floor height. The first angle comes from the controller's unghiRampa. Each edit-mode frame
 * either derives the angle from the scale or solves the free axis from the clamped angle, then
 * writes the angle back to the controller.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsPipeSlope : MonoBehaviour
{
    public float angle;
    public bool lockHeight;

    ControllerPipeSlope controller;

    public bool lockLenght = true;
    bool lockLenghtOld;
    float lockedHeight;
    float lockedLenght;
    bool lockHeightOld = true;
    bool init=true;

    void LateUpdate ()
    {
        if (!Application.isEditor || Application.isPlaying) return;

        if (controller == null)
        {
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerPipeSlope> ();
        }

        if(init)
        {
            // With exactly one lock on, this stored angle reshapes the scale on the same frame.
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

    public float GetAngle ()
    {
        float catC = transform.localScale.x; // disc diameter;
        float hipo1 = transform.localScale.z;
        float hipo2 = transform.localScale.y;
        // The diagonal is built from the length and from the height less twice the disc size; with
        // c 1, z 4 and y 5 it is 5.
        float ipotenuza3 = Mathf.Sqrt(hipo1 * hipo1 + (hipo2 - 2 * catC) * (hipo2 - 2 * catC));
        // This is NaN when the diagonal is shorter than catC; in the example it is sqrt(24) ≈
        // 4.90.
        float catR1 = Mathf.Sqrt(ipotenuza3 * ipotenuza3 - catC * catC);

        float unghi1 = Mathf.Acos(hipo1 / ipotenuza3) * Mathf.Rad2Deg;
        float unghi2 = Mathf.Acos(catR1 / ipotenuza3) * Mathf.Rad2Deg;

        // In the example the sum is ≈ 36.87° + ≈ 11.54° ≈ 48.41°.
        float result = unghi1 + unghi2;

        return result;
    }

    public void SeteazaUnghiPastrezaInaltimea (float unghi)
    {
        float catC = transform.localScale.x; // disc diameter;
        float hipo2 = transform.localScale.y;
        float unghiT3 = (180 - unghi) / 2;

        // This equals catC · tan(unghi / 2); with c 1 and 45° it is ≈ 0.414.
        float hipoL = catC / Mathf.Tan(unghiT3 * Mathf.Deg2Rad);
        float hipoR2 = (hipo2 - catC) / Mathf.Tan(unghi * Mathf.Deg2Rad);

        // With height 5 the example gives hipoR2 = 4, so the length becomes ≈ 4.414.
        float hipo1Length = hipoR2 + hipoL;
        transform.localScale = new Vector3(transform.localScale.x, hipo2, hipo1Length);
    }

    public void SeteazaUnghiPastreazaLungimea (float unghi)
    {
        float catC = transform.localScale.x; // disc diameter;
        float hipo1 = transform.localScale.z;
        float unghiT3 = (180 - unghi) / 2;

        float hipoL = catC / Mathf.Tan(unghiT3 * Mathf.Deg2Rad);
        float hipoR1 = hipo1 - hipoL;

        // With length 4.414 at 45°, hipoR1 ≈ 4 and the height becomes 4 + 1 = 5.
        float hipo2Length = hipoR1 * Mathf.Tan(unghi * Mathf.Deg2Rad) + catC;
        transform.localScale = new Vector3(transform.localScale.x, hipo2Length, hipo1);
    }
}
