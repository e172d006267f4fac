/*
 * Scales its object once at runtime by a factor interpolated from the screen aspect ratio, then
 * removes itself by default; ScrollLevels uses the static helper for the same calculation.
 */
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class RectTransformAspectScaler : MonoBehaviour  {

    public float aspectFrom = 1.333333f;
    public float aspectTo = 1.777777f;
    public float scaleFrom = 1.0f;
    public float scaleTo = 1.12f;

    public bool doScale = true;
    public bool destroyAfter = true;

    void Update()
    {
        if (doScale && Application.isPlaying)
        {
            doScale = false;
            UpdateScaleForAspectRatio();

            if (destroyAfter)
            {
                Object.Destroy(this);
            }
        }
    }

    public void UpdateScaleForAspectRatio()
    {
        transform.localScale = Vector3.one * GetScaleForAspectRatio(scaleFrom, scaleTo, aspectFrom, aspectTo);
    }

    public static float GetScaleForAspectRatio(float scaleFrom_ = 1.0f, float scaleTo_ = 1.12f, float aspectFrom_ = 1.333333f, float aspectTo_ = 1.777777f)
    {
        float screenAspect = (float)Screen.width / (float)Screen.height;

        // Linear and unclamped: 4:3 gives 1.0, 16:9 gives 1.12, and an aspect of 2.0 extrapolates
        // to 1 + 0.12 × 1.5 = 1.18.
        float factor = ((screenAspect - aspectFrom_) / (aspectTo_ - aspectFrom_));
		return scaleFrom_ + (scaleTo_ - scaleFrom_) * factor;
    }
}
