/*
 * Forwards a level-button tap to the interface with its level number and game mode, which stay -1
 * and Unknown until set.
 */
using UnityEngine;
using UnityEngine.UI;


public class ButtonLevel : MonoBehaviour
{
	public int levelNumber = -1;
	
	public Button button;

	public RectTransform rectTransform;

	public GameMode gameMode = GameMode.Unknown;

	public void OnButton()
	{
		UserInterface.GetInstance().OnLevelTap(levelNumber, gameMode);
	}
}
