using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// Flies resource icons (lives, points, wildcards) from one place of the UI to a display's icon.
// It sits on a RectTransform above the UI; the icons are made as its children and removed on arrival.
public class AnimationResourceFlow : MonoBehaviour
{
	private const int maxIcons = 10;

	[HideInInspector] public Ease animationEase = Ease.Linear;
	[HideInInspector] public float animationInitialDelay = 0.4f;
	[HideInInspector] public float animationMoveDuration = 0.2f;
	[HideInInspector] public float animationInterval = 0.07f;

	// Up to 10 icons of the given size leave 'from' one every animationInterval after animationInitialDelay,
	// each flies to 'to' in animationMoveDuration and plays the clip when it arrives.
	public void Show(Sprite icon, RectTransform from, RectTransform to, int count, float size, AudioClip clip, float volume)
	{
		int icons = Mathf.Clamp(count, 0, maxIcons);
		for (int i = 0; i < icons; i++)
		{
			GameObject iconObject = new GameObject("Flow Icon " + i, typeof(RectTransform));
			RectTransform iconRect = iconObject.GetComponent<RectTransform>();
			iconRect.SetParent(transform);
			iconRect.localScale = Vector3.one;
			iconRect.sizeDelta = new Vector2(size, size);
			iconRect.position = from.position;

			Image iconImage = iconObject.AddComponent<Image>();
			iconImage.sprite = icon;
			iconImage.enabled = false;

			iconRect.DOMove(to.position, animationMoveDuration)
				.SetEase(animationEase)
				.SetDelay(animationInitialDelay + i * animationInterval)
				.OnStart(() => {
					iconImage.enabled = true;
				})
				.OnComplete(() => {
					if (clip != null)
					{
						Audio.PlayShotSound(clip, volume);
					}
					Destroy(iconObject);
				});
		}
	}
}
