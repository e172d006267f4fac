/*
 * Error popup whose two labels DialogNotifications fills before opening it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class DialogNotificationsError : GenericDialog {

	public Text labelTitle;
	public Text labelDescription;

	#region Init

	#endregion //Init
}
