/*
 * When enabled in a running app state, it logs an analytics event and fires the dialog-enabled
 * event.
 */
using UnityEngine;
using UnityEngine.UI;


public class DialogLockedLevel : GenericDialog
{
	public int levelNumber;


    #region Enable / Disable methods

    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;

        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Menu, "Locked Level");
        FireDialogEnabledEvent();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;
    }

    #endregion
}
