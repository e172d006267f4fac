/*
 * Modal dialog that, each time it is enabled outside the boot states, shows how many wildcards an
 * arena unlock grants, sets a localized caption and then grants them through Economy; the OK
 * button closes the modal.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogWildcardAwarded : GenericDialog
{
    public Text textQuantity;
    public Text infoLine2;
    private int infoLine2FontSize;

    protected override void Awake()
    {
        base.Awake();
        // Cache the inspector font size so each enable scales from the original: 40 × 0.8 gives 32
        // every time, instead of shrinking again to 26 on the next enable.
        this.infoLine2FontSize = this.infoLine2.fontSize;
    }

    public void OnEnable()
    {
        if (Globals.appState == AppState.unknown || Globals.appState == AppState.bootScene)
        {
            return;
        }

        int quantity = Economy.GetWildcardsForArenaUnlock();
        if (LocalizationManager.GetLanguage() == Languages.english)
        {
            if (quantity == 1)
            {
                this.infoLine2.text = "free play card.";
            }
            else
            {
                this.infoLine2.text = "free play cards.";
            }
        }
        else
        {
            this.infoLine2.text = LocalizationManager.GetLocalizedValue("game", "unlocked_arena_description_2");
        }
        // The font is swapped first because the scale on the next line is looked up for the
        // localized font.
        this.infoLine2.font = LocalizationManager.GetLocalizedFont(this.infoLine2.font);
        this.infoLine2.fontSize = Mathf.RoundToInt(this.infoLine2FontSize * LocalizationManager.GetLocalizedFontScale(this.infoLine2.font));
        this.textQuantity.text = quantity.ToString();
        Economy.AddWildcardsForArenaUnlock();
        FireDialogEnabledEvent();
    }

    public void OnButtonOk()
    {
        UserInterface.GetInstance().CloseModalDialog(true);
    }
}
