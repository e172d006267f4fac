/*
 * When enabled in a running app state, it shows the lives reward for a record as "+N" and fires
 * the dialog-enabled event.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogFinish5Points : GenericDialog
{
    public Text         textQuantityRecordReward;


    #region Enable / Disable

    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;

        textQuantityRecordReward.text = "+" + Economy.livesForRecord.ToString();

        FireDialogEnabledEvent();
    }

    #endregion
}
