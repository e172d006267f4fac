/*
 * Shows the notifications button with a badge that counts active notifications, and slides the
 * button on and off screen with tweens. A notification change refreshes the badge after 0.3 s, but
 * only while the button has slid in and no delayed refresh is pending. Finishing a slide-in
 * refreshes after 0.1 s; a slide-out stops reacting at once.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using DG.Tweening;

public class ButtonNotifications : GenericDialog
{
	public Image imageSelf;
	public Button button;
	public Text badgeLabel;

	public Sprite spriteBadgeOff;
	public Sprite spriteBadgeOn;

	private bool isActive; // the controller is "off-screen" in Menu

	[HideInInspector]
	public bool hasBadge;

	private bool badgeRefreshing;	// flag to prevent live refreshing

	private Tweener tweenMove;

	public override void Start()
	{
		base.Start();

		Economy.ActiveNotificationsChangedEvent += OnActiveNotificationsChanged;
	}

	private void OnDestroy()
	{
		Economy.ActiveNotificationsChangedEvent -= OnActiveNotificationsChanged;
	}

	private void OnActiveNotificationsChanged()
	{
		// badgeRefreshing folds a burst of change events into one delayed refresh; RefreshBadge()
		// clears it when done.
		if (isActive && !badgeRefreshing)
		{
			RefreshBadge(0.3f);
		}
	}

	public void RefreshBadge()
	{
		int activeNotifications = Economy.GetActiveNotificationsCount();

		// Zero shows the off sprite with no label; any other count shows the on sprite and the
		// number.
		if (activeNotifications == 0)
		{
			hasBadge = false;
			imageSelf.sprite = spriteBadgeOff;
			badgeLabel.gameObject.SetActive(false);
		}
		else
		{
			hasBadge = true;
			imageSelf.sprite = spriteBadgeOn;
			badgeLabel.gameObject.SetActive(true);
			badgeLabel.text = activeNotifications.ToString();
		}

		badgeRefreshing = false;
	}

	public void RefreshBadge(float delay)
	{
		badgeRefreshing = true;
		StartCoroutine(RefreshBadgeCo(delay));
	}

	private IEnumerator RefreshBadgeCo(float delay)
	{
		yield return new WaitForSeconds(delay);
		RefreshBadge();
	}

	/// <summary>
	/// Changes only the visuals; hasBadge keeps its value.
	/// </summary>
	public void HideBadge()
	{
		imageSelf.sprite = spriteBadgeOff;
		badgeLabel.gameObject.SetActive(false);
	}

	public void SlideIn()
	{
		// Killing the running tween keeps a half-finished slide from competing with the new one.
		if (tweenMove != null)
		{
			tweenMove.Kill();
			tweenMove = null;
		}

		tweenMove = rectTransform.DOAnchorPos(new Vector2(72, -255), 0.3f, true)
			.SetEase(Ease.OutQuad)
			.SetAutoKill()
			.OnComplete(() =>
			{
				isActive = true;
				RefreshBadge(0.1f);
			});
	}

	public void SlideOut()
	{
		if (tweenMove != null)
		{
			tweenMove.Kill();
			tweenMove = null;
		}

		// Cleared before the slide starts, so change events stop triggering refreshes immediately.
		isActive = false;

		tweenMove = rectTransform.DOAnchorPos(new Vector2(-225, -255), 0.1f, true)
			.SetEase(Ease.InQuad)
			.SetAutoKill();
	}
}
