/*
 * Draws a placeholder arena that can't be played. It overrides Init, SetParenting and
 * UpdateVisibility without calling the base versions and leaves UpdateAspect empty, so it only
 * labels and lays out its title, level backgrounds and center widgets. Init must run before
 * SetParenting, which reparents these into the shared scroll layers and deletes each level title's
 * old parent object.
 */
using UnityEngine;
using UnityEngine.UI;


public class ArenaSoon : Arena
{
	public Image centerBg;
	public Text centerLabel;

	public override void Init()
	{
		lockedAspect = false;

		name = "Arena " + arenaNumber;
		titleLabel.text = ("ARENA " + arenaNumber); 
		titleBg.name = "arena_" + arenaNumber + "_" + titleBg.name;
		titleLabel.name = "arena_" + arenaNumber + "_" + titleLabel.name;
		
		for (int i = 0; i < levelsBg.Length; i++)
		{
			// Six levels per arena, numbered from 1: for arena 3, slot 0 gives (3-1)*6+0+1 = 13.
			int levelNumber = (arenaNumber - 1) * 6 + i + 1;
			levelsTitle[i].text = levelNumber.ToString();
			levelsBg[i].name = "bg level " + levelNumber;
		}

		centerBg.name = "arena_" + arenaNumber + "_" + centerBg.name;
		centerLabel.name = "arena_" + arenaNumber + "_" + centerLabel.name;
	}

	public override void SetParenting()
	{
		titleBg.rectTransform.SetParent(scrollLevels.GetLayer(0));
		titleLabel.rectTransform.SetParent(scrollLevels.GetLayer(2));
		titleLabel.rectTransform.SetAsFirstSibling();		

		for (int i = 0; i < levelsBg.Length; i++)
		{
			// The old parent is captured before the title leaves it and is destroyed after both
			// children have moved out; Unity's Destroy takes effect at frame end.
			GameObject goParentToDelete = levelsTitle[i].transform.parent.gameObject;
			levelsBg[i].rectTransform.SetParent(scrollLevels.GetLayer(0));
			levelsTitle[i].rectTransform.SetParent(scrollLevels.GetLayer(2));
			levelsTitle[i].rectTransform.SetAsLastSibling();
			Destroy(goParentToDelete);
		}
		
		centerBg.rectTransform.SetParent(scrollLevels.GetLayer(0));
		centerLabel.rectTransform.SetParent(scrollLevels.GetLayer(2));
		centerLabel.rectTransform.SetAsLastSibling();
	}

	public override void UpdateVisibility()
	{
		titleBg.enabled = isVisible;
		titleLabel.enabled = isVisible;

		for (int i = 0; i < levelsBg.Length; i++)
		{
			// Only the background is null-checked; the title at the same index is toggled along
			// with it.
			if (levelsBg[i] != null)
			{
				levelsBg[i].enabled = isVisible;
				levelsTitle[i].enabled = isVisible;
			}
		}

		centerBg.enabled = isVisible;
		centerLabel.enabled = isVisible;
	}

	public override void UpdateAspect()
	{
	}
}
