/*
 * Tells the player how many bonus points the data update granted. On enable it shows the total,
 * with English wording or a localized line, applies the new economy settings, and refreshes the
 * displays and the level map's aspect.
 */
using UnityEngine;
using UnityEngine.UI;


public class DialogDataUpdated : GenericDialog
{
	public Text textQuantity;
	public Text infoLine2;
	private int infoLine2FontSize;

	protected override void Awake()
	{
		base.Awake();

		// The designed font size is cached once, so each enable scales from it instead of
		// compounding earlier scaling.
		infoLine2FontSize = infoLine2.fontSize;
	}

	public void OnEnable()
	{
		if (Globals.appState == AppState.uninitialized || Globals.appState == AppState.unknown)
		{
			return;
		}

		int quantity = Economy.totalBonusPoints;
		textQuantity.text = quantity.ToString();

		if (LocalizationManager.GetLanguage() == Languages.english)
		{
			// English picks singular or plural by count: 1 gives "bonus point.", while 0 or 2 give
			// "bonus points.".
			if (quantity == 1)
			{
				infoLine2.text = "bonus point.";
			}
			else
			{
				infoLine2.text = "bonus points.";
			}
		}
		else
		{
			infoLine2.text = LocalizationManager.GetLocalizedValue("game", "bonus_points_description_2");
		}

		infoLine2.font = LocalizationManager.GetLocalizedFont(infoLine2.font);
		infoLine2.fontSize = Mathf.RoundToInt(infoLine2FontSize * LocalizationManager.GetLocalizedFontScale(infoLine2.font));

		Economy.ApplyNewSettings();
		UserInterface.GetInstance().SyncDisplaysOnce();
		UserInterface.GetInstance().scrollLevels.UpdateAspect();
		FireDialogEnabledEvent();
	}

	public void OnButtonOk()
	{
		UserInterface.GetInstance().CloseModalDialog(true);
	}
}
