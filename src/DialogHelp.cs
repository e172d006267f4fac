/*
 * Pages through help images and labels, with a row of page indicators. Start moves the pivot onto
 * pivotRect. OnEnable resets to the first page, and OnButtonNext either cross-fades to the next
 * page or closes the dialog on the last page. OnDisable logs the page that was open and stores a
 * flag that WasViewed reads back.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class DialogHelp : GenericDialog
{
    public RectTransform pivotRect;
    public Image[] helpImages;
    public Text[] helpLabels;
    public Image[] pageImages;
    /// <summary>
    /// Zero-based page index. Closing from the last page pushes it one past the end, and OnDisable
    /// then logs "Next"; indices 0 to 3 log "Step 1" to "Step 4".
    /// </summary>
    int currentIndex;
    public Button buttonNext;

    const string wasViewedPPKey = "HelpDialogWasViewed";


    #region Static methods

    public static bool WasViewed()
    {
        return UserPrefs.getBool(wasViewedPPKey, false);
    }

    #endregion

    #region MonoBehaviour

	public override void Start()
	{
		// The pivot is moved before base.Start runs.
		UpdatePivot();
        base.Start();
	}


    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;

        SetFirstPage();

        FireDialogEnabledEvent();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;

        string pageName = "Next";
        if (currentIndex < 4) pageName = "Step " + (currentIndex + 1); //Name is based on the page that was being shown before closing
		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Help, "Close - " + pageName);

        UserPrefs.setBool(wasViewedPPKey, true);
    }

    #endregion


    #region Methods

    /// <summary>
    /// Moves the pivot onto pivotRect without moving the dialog. For example, a 1000x800 rect with
    /// pivotRect at local (100, -200) shifts the pivot by (0.1, -0.25). The correction is then
    /// (-100, 200), and subtracting it moves localPosition by (+100, -200) to keep the rect in
    /// place.
    /// </summary>
    void UpdatePivot()
    {
        if (rectTransform == null) return; //If we don't make this check, it will throw an exception if the help dialog is disabled

        Vector2 dialogSize = rectTransform.rect.size;
        Vector3 hitboxRelativePosition = rectTransform.InverseTransformPoint(pivotRect.position);
        Vector2 pivotOffset = new Vector2(hitboxRelativePosition.x, hitboxRelativePosition.y);
        pivotOffset.x /= dialogSize.x;
        pivotOffset.y /= dialogSize.y;

        Vector2 newPivot = rectTransform.pivot + pivotOffset;

        Vector2 pivotDifference = rectTransform.pivot - newPivot;
        Vector3 correction = new Vector3(pivotDifference.x * dialogSize.x, pivotDifference.y * dialogSize.y);

        rectTransform.pivot = newPivot;
        rectTransform.localPosition -= correction;
    }

    void SetFirstPage()
    {
        // The loop runs over pageImages.Length, so helpImages and helpLabels need at least that
        // many entries.
        for (int i = 0; i < pageImages.Length; i++)
        {
            // Any half-finished cross-fade from an earlier opening is killed, and full alpha is
            // restored below.
            helpImages[i].DOKill();
            helpLabels[i].DOKill();

            if (i == 0)
            {
                pageImages[i].color = Color.white;
                helpImages[i].gameObject.SetActive(true);
                helpLabels[i].gameObject.SetActive(true);
            }
            else
            {
                pageImages[i].color = Color.grey;
                helpImages[i].gameObject.SetActive(false);
                helpLabels[i].gameObject.SetActive(false);
            }

            helpImages[i].color = Utils.SetAlpha(helpImages[i].color, 1);
            helpLabels[i].color = Utils.SetAlpha(helpLabels[i].color, 1);
        }

        currentIndex = 0;
        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Help, "Step 1");
    }

    /// <summary>
    /// Requires a next page; OnButtonNext checks this. The image fades out over 0.15 s and the next
    /// one fades in over 0.15 s once that finishes, while the labels swap at once.
    /// </summary>
    void AdvancePage()
    {
        // Page indicator.
        pageImages[currentIndex].color = Color.grey;
        pageImages[currentIndex + 1].color = Color.white;

        // Help image.
        Image currHelpImage = helpImages[currentIndex];
        Image nextHelpImage = helpImages[currentIndex + 1];

        nextHelpImage.gameObject.SetActive(true);
        nextHelpImage.color = Utils.SetAlpha(nextHelpImage.color, 0f);
        currHelpImage.DOColor(Utils.SetAlpha(currHelpImage.color, 0f), 0.15f).OnComplete(delegate()
            {
                currHelpImage.gameObject.SetActive(false);
                nextHelpImage.DOColor(Utils.SetAlpha(nextHelpImage.color, 1f), 0.15f);
            }
        );

        // Help description text.
        Text currHelpText = helpLabels[currentIndex];
        Text nextHelpText = helpLabels[currentIndex + 1];
        currHelpText.gameObject.SetActive(false);
        nextHelpText.gameObject.SetActive(true);

        currentIndex++;
        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Help, "Step " + (currentIndex + 1).ToString());
    }

    #endregion


    #region Events

    public void OnButtonNext()
    {
        // On the last page, the index is moved past the end before closing so the close is logged
        // as "Next".
        if (currentIndex < pageImages.Length - 1)
        {
            AdvancePage();
        }
        else
        {
            currentIndex++;
            UserInterface.GetInstance().CloseModalDialog();
        }
    }

    #endregion
}
