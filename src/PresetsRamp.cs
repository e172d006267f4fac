/*
 * Keeps a plain ramp's angle, in degrees, equal to atan(height / length) of its scale. Unlike the
 * other presets it has no edit-mode guard and no controller, so it also runs in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsRamp : MonoBehaviour
{
    public float angle;

    void LateUpdate()
    {
        float catR1 = transform.localScale.z;
        float catR2 = transform.localScale.y;

        // With y 1 and z 1 this gives 45°.
        angle = Mathf.Atan(catR2 / catR1) * Mathf.Rad2Deg;
    }

    public void SeteazaUnghiPastrezaInaltimea(float unghi)
    {
        float catR2 = transform.localScale.y;
        // This keeps the height and solves the length: y 1 at 45° gives z 1.
        float catR1Length = catR2 / Mathf.Tan(unghi * Mathf.Deg2Rad);
        transform.localScale = new Vector3(transform.localScale.x, catR2, catR1Length);
    }

    public void SeteazaUnghiPastreazaLungimea(float unghi)
    {
        float catR1 = transform.localScale.z;
        float catR2Length = catR1 * Mathf.Tan(unghi * Mathf.Deg2Rad);
        transform.localScale = new Vector3(transform.localScale.x, catR2Length, catR1);
    }
}
