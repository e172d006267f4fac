/*
 * Drives one playable arena's center badge on the level map. Init tags its center images and
 * button with the arena number and places the unlock-cost label by digit count. SetParenting moves
 * those widgets into the shared scroll layers. UpdateAspect sums earned level points and swaps
 * between locked and unlocked visuals. Each override first calls the base Arena version, except
 * UpdateAspect, which returns before the base call when no Economy instance exists.
 * UpdateVisibility toggles only the Image/Text components, while UpdateAspect toggles whole
 * GameObjects, so a widget shows only when both allow it.
 */
using UnityEngine;
using UnityEngine.UI;


public class ArenaLevel : Arena
{
	public Image centerBg;
	public Image centerLockedLock;
	public Image centerLockedPoint;
	public Text centerLockedLabel;
	public Image centerUnlockedPoint;
	public Text centerUnlockedLabel;

	public Button buttonArena;

	public int currentPoints;

	public override void Init()
	{
		base.Init();
		
		// After SetParenting, widgets from every arena sit under the same layer parents, and this
		// prefix is what tells them apart by name.
		centerBg.name = "arena_" + arenaNumber + "_" + centerBg.name;
		centerLockedLock.name = "arena_" + arenaNumber + "_" + centerLockedLock.name;
		centerLockedPoint.name = "arena_" + arenaNumber + "_" + centerLockedPoint.name;
		centerLockedLabel.name = "arena_" + arenaNumber + "_" + centerLockedLabel.name;
		centerUnlockedPoint.name = "arena_" + arenaNumber + "_" + centerUnlockedPoint.name;
		centerUnlockedLabel.name = "arena_" + arenaNumber + "_" + centerUnlockedLabel.name;
		buttonArena.name += " " + arenaNumber;

		int p = EconomySettings.GetUnlockPointsForArena(arenaNumber);
		centerLockedLabel.text = p.ToString();
		// Shifts the label and point icon left as the cost gains digits, keeping a 44-unit gap
		// between them: a cost of 7 puts them at x 15 and 59, 25 at -7 and 37, and 150 at -26 and
		// 18.
		if (p < 10)
		{
			centerLockedLabel.rectTransform.anchoredPosition = new Vector2(15, centerLockedLabel.rectTransform.anchoredPosition.y);
			centerLockedPoint.rectTransform.anchoredPosition = new Vector2(59, centerLockedPoint.rectTransform.anchoredPosition.y);
		}
		else
		if (p < 100)
		{
			centerLockedLabel.rectTransform.anchoredPosition = new Vector2(-7, centerLockedLabel.rectTransform.anchoredPosition.y);
			centerLockedPoint.rectTransform.anchoredPosition = new Vector2(37, centerLockedPoint.rectTransform.anchoredPosition.y);
		}
		else
		{
			centerLockedLabel.rectTransform.anchoredPosition = new Vector2(-26, centerLockedLabel.rectTransform.anchoredPosition.y);
			centerLockedPoint.rectTransform.anchoredPosition = new Vector2(18, centerLockedPoint.rectTransform.anchoredPosition.y);
		}
	}

	public override void SetParenting()
	{
		base.SetParenting();

		// Each widget goes to a numbered layer by kind: backgrounds 0, icons 1, labels 2, button
		// 3. SetAsLastSibling places the labels after the other children of layer 2, so Unity UI
		// draws them over those siblings.
		centerBg.rectTransform.SetParent(scrollLevels.GetLayer(0));
		centerLockedLock.rectTransform.SetParent(scrollLevels.GetLayer(1));
		centerLockedPoint.rectTransform.SetParent(scrollLevels.GetLayer(1));
		centerLockedLabel.rectTransform.SetParent(scrollLevels.GetLayer(2));
		centerLockedLabel.rectTransform.SetAsLastSibling();
		centerUnlockedPoint.rectTransform.SetParent(scrollLevels.GetLayer(1));
		centerUnlockedLabel.rectTransform.SetParent(scrollLevels.GetLayer(2));
		centerUnlockedLabel.rectTransform.SetAsLastSibling();
		buttonArena.GetComponent<RectTransform>().SetParent(scrollLevels.GetLayer(3));
	}

	public override void UpdateVisibility()
	{
		base.UpdateVisibility();

		centerBg.enabled = isVisible;
		centerLockedLock.enabled = isVisible;
		centerLockedPoint.enabled = isVisible;
		centerLockedLabel.enabled = isVisible;
		centerUnlockedPoint.enabled = isVisible;
		centerUnlockedLabel.enabled = isVisible;
	}

	public override void UpdateAspect()
	{
		if (!Economy.hasInstance)
		{
			return;
		}

		base.UpdateAspect();

		// The total is rebuilt from zero on every call from the current points of each non-null
		// level button's level; null slots add nothing.
		currentPoints = 0;
		for (int i = 0; i < levelsButton.Length; i++)
		{
			if (levelsButton[i] != null)
			{
				currentPoints += Economy.GetLevelData(levelsButton[i].levelNumber).currentPoints;
			}
		}
		centerUnlockedLabel.text = currentPoints.ToString();

		// A locked arena shows the lock, cost icon, cost label and an active arena button; an
		// unlocked one hides those and shows the earned total instead.
		if (IsLocked())
		{
			buttonArena.gameObject.SetActive(true);

			centerBg.sprite = SpriteManager.GetInstance().spriteArenaLocked;
			centerLockedLock.gameObject.SetActive(true);
			centerLockedPoint.gameObject.SetActive(true);
			centerLockedLabel.gameObject.SetActive(true);
			centerUnlockedPoint.gameObject.SetActive(false);
			centerUnlockedLabel.gameObject.SetActive(false);
		}
		else
		{
			buttonArena.gameObject.SetActive(false);

			centerBg.sprite = SpriteManager.GetInstance().spriteArenaUnlocked;
			centerLockedLock.gameObject.SetActive(false);
			centerLockedPoint.gameObject.SetActive(false);
			centerLockedLabel.gameObject.SetActive(false);
			centerUnlockedPoint.gameObject.SetActive(true);
			centerUnlockedLabel.gameObject.SetActive(true);
		}
	}

	public void OnButtonArena()
	{
		// Does nothing when unlocked. When locked, it opens the arena's first level in Normal
		// mode, which needs levelsButton[0] to be set.
		if (IsLocked())
		{
			UserInterface.GetInstance().OnLevelTap(levelsButton[0].levelNumber, GameMode.Normal);
		}
	}
}
