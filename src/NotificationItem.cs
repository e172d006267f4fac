/*
 * A notification row that shows its reward amount from Economy and slides to new anchored
 * positions.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NotificationItem : GenericDialog {

	public DialogNotifications dialogNotifications;
	
	public NotificationsManager.NotificationName notificationName;

	public Button buttonSelf;
	public Image iconMain;
	public Text labelTitle;
	public Text labelDescription;

	public Image iconQuantity;
	public Text labelQuantity;
	

	public void UpdateQuantity() {
		int quantity = Economy.GetNotificationReward(notificationName);
		labelQuantity.text = "+" + quantity;
    }

	Tweener tweenMove;

	/// <summary>
	/// Kills any running move so two tweens never fight over the position; an item already at the
	/// target only logs. Moves snap to whole pixels.
	/// </summary>
	public void MoveToPosition(Vector2 position, float delay = 0.0f) {
		if (tweenMove != null) {
			tweenMove.Kill(false);
			tweenMove = null;						
		}
		if (rectTransform.anchoredPosition != position) {
			tweenMove = rectTransform.DOAnchorPos(position, 0.2f, true)
			.SetEase(Ease.OutSine)
			.SetDelay(delay);
		} else {
			Debug.Log("move not needed " + this.name);
		}
	}

}
