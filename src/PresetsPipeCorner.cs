/*
 * Runs the same edit-mode lock logic as the floor slope for a pipe corner, whose angle is measured
 * after taking the disc size in scale x off both length and height. The starting angle is read
 * from the controller's unghiRampa, not from the scale, and the solvers write x back unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsPipeCorner : MonoBehaviour
{
    public float angle;
    public bool lockHeight;

    ControllerPipeCorner controller;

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
            controller = gameObject.GetComponent <RemoteControl> ().controller.GetComponent <ControllerPipeCorner> ();
        }

        if(init)
        {
            // The first frame takes the controller's saved angle; with exactly one lock on, the
            // steps below then reshape the scale to match it.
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
        // hipo3 is the diagonal of the legs left over once the disc size is taken off length and
        // height.
        float hipo3 = Mathf.Sqrt((hipo1 - catC) * (hipo1 - catC) + (hipo2 - catC) * (hipo2 - catC));

        // With c 1, z 4 and y 4, acos(3 / sqrt 18) = 45°. When z and y both equal c, the result is
        // NaN from 0 / 0.
        return Mathf.Acos((hipo1 - catC) / hipo3) * Mathf.Rad2Deg;
    }

    public void SeteazaUnghiPastrezaInaltimea (float unghi)
    {
        float catC = transform.localScale.x; // disc diameter
        float hipo2 = transform.localScale.y;

        // This is the inverse of GetAngle that keeps the height: with c 1, y 4 and 45°, z = 1 + 3
        // / 1 = 4.
        float hipo1Length = catC + (hipo2 - catC) / Mathf.Tan(unghi * Mathf.Deg2Rad);
        transform.localScale = new Vector3(catC, hipo2, hipo1Length);
    }

    public void SeteazaUnghiPastreazaLungimea (float unghi)
    {
        float catC = transform.localScale.x; // disc diameter
        float hipo1 = transform.localScale.z;

        // This is the inverse that keeps the length: with c 1, z 4 and 45°, y = 1 + 3 · 1 = 4.
        float hipo2Length = catC + (hipo1 - catC) * Mathf.Tan(unghi * Mathf.Deg2Rad);
        transform.localScale = new Vector3(catC, hipo2Length, hipo1);
    }
}
