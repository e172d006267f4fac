/*
 * Lives counter widget: Update copies a public target value into the label whenever it differs
 * from what is shown, with a scale pulse on each change. While syncing is on, the target follows
 * Economy.lives on start and on every LivesChangedEvent. AddAnimated instead tweens the target by
 * a given amount, optionally after launching flying life icons from a source rect, and returns the
 * duration to the caller. A drop of exactly one life also plays a short floating minus-one image,
 * and the label colour switches between normal, wildcard-mode and low-lives styles.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DisplayAllLives : GenericDialog
{
    public Button button;
    public Image background;
    public Text label;
    public Image infinity;

    [Space(10)]
    public Image icon;

    public Image imageMinusOne;
    private enum DisplayStyle { normal, wildcard, lowValue };
    /// <summary>
    /// Starts at the enum default, normal, so colours are written only once the computed style
    /// first differs from it.
    /// </summary>
    private DisplayStyle currentDisplayStyle;
    
    [Space(10)] 
    public AnimationResourceFlow animationFlow;

    [Space(10)]
    public int value = 888; // used to set initial value from inspector
    private int  displayedValue = -1; // used to detect changes in displayed value
    /// <summary>
    /// When false, LivesChangedEvent leaves value alone, so animations or manual Add calls can
    /// drive the counter without being overwritten.
    /// </summary>
    private bool syncWithEconomy = true;

    public Ease  animationEase = Ease.Linear;
    public float animationInitialDelay = 0.4f;
    public float animationMoveDuration = 0.2f;
    public float animationInterval = 0.07f;
    public float animationValueDuration = 0.25f;

    public override void Start()
    {
        base.Start();

        if (this.syncWithEconomy && Economy.hasInstance)
        {
            this.value = Economy.lives;
        }

        this.displayedValue = this.value;
        this.label.text     = this.displayedValue.ToString();
        
        //--- Events
        Economy.LivesChangedEvent += OnLivesChanged;
    }

    /// <summary>
    /// Pairs with the subscription made once in Start.
    /// </summary>
    private void OnDestroy()
    {
        Economy.LivesChangedEvent -= OnLivesChanged;
    }

    private void OnLivesChanged(int deltaLives)
    {
        if (this.syncWithEconomy)
        {
            this.value = Economy.lives;
        }
    }

    private void Update()
    {
        TryUpdateDisplayValue();
        TryUpdateDisplayStyle();
    }

    private void TryUpdateDisplayValue()
    {
        if (this.displayedValue != this.value)
        {
            // Checked before displayedValue is overwritten: only a step of exactly one, such as 5
            // to 4, shows the minus-one; a drop from 5 to 3, or any rise, does not.
            if (this.value == this.displayedValue - 1)
            {
                ShowMinusOne();
            }
            
            this.displayedValue = this.value;
            this.label.text = this.displayedValue.ToString();

            DoAnimationPulseScale(this.label, 1.5f, 1.0f, this.animationValueDuration);
        }
    }

    private void TryUpdateDisplayStyle()
    {
        DisplayStyle newDisplayStype = DisplayStyle.normal;

        // Wildcard game mode takes precedence, so low lives are not highlighted while it is
        // active; otherwise the low style applies at or below EconomySettings.lowLivesAmount.
        if (Game.currentGameMode == GameMode.NormalWildcard)
        {
            newDisplayStype = DisplayStyle.wildcard;
        }
        else if (displayedValue <= EconomySettings.lowLivesAmount)
        {
            newDisplayStype = DisplayStyle.lowValue;
        }

        if (this.currentDisplayStyle != newDisplayStype)
        {
            this.currentDisplayStyle = newDisplayStype;
            
            switch (this.currentDisplayStyle)
            {
                case DisplayStyle.normal:
                    this.background.color = Color.white;
                    this.label.color = Color.white;
                    break;
                case DisplayStyle.wildcard:
                    this.background.color = Globals.colorWildcard;
                    this.label.color = new Color(96f/255f, 208f/255f, 125f/255f);
                    break;
                case DisplayStyle.lowValue:
                    this.background.color = Color.white;
                    this.label.color = new Color(1.0f, 71f/255f, 71f/255f);
                    break;
            }
        }
    }

    public void SetSyncWithEconomy(bool state)
    {
        this.syncWithEconomy = state;

        if (this.syncWithEconomy)
        {
            this.value = Economy.lives;
        }
    }

    public void SyncWithEconomyOnce()
    {
        this.value = Economy.lives;
    }

    public void Add(int howMany)
    {
        this.value += howMany;
    }

    /// <summary>
    /// Returns seconds until the counter reaches its end value. With from set and default timings,
    /// howMany 5 gives 0.4 + 0.2 + (5 × 0.07 − 0.07) = 0.88 s; the 0.05 s syncAfter pause is not
    /// included.
    /// </summary>
    public float AddAnimated(int howMany, RectTransform from = null, float flowSize = 60.0f, bool syncAfter = false)
    {
        bool hasInitialDelay = false;
        bool hasMoveDuration = false;

        //--- Animation Flow
        if (from != null)
        {
            hasInitialDelay = true;
            hasMoveDuration = true;

            this.animationFlow.animationEase        = this.animationEase; 
            this.animationFlow.animationInitialDelay = this.animationInitialDelay; 
            this.animationFlow.animationMoveDuration = this.animationMoveDuration;
            this.animationFlow.animationInterval     = this.animationInterval;

            AudioClip audioClip = null;
            if (Audio.GetInstance())
            {
                audioClip = Audio.GetInstance().soundLife;
            }

            this.animationFlow.Show(SpriteManager.GetInstance().spriteIconLife, from, this.icon.rectTransform, howMany, flowSize, audioClip, 0.5f);
        }
 
        //--- Animation
        Sequence sequence = DOTween.Sequence();
        float totalSecs = 0.0f;

        if (hasInitialDelay)
        {
            totalSecs += this.animationInitialDelay;
        }

        if (hasMoveDuration)
        {
            totalSecs += this.animationMoveDuration;
        }

        if (totalSecs > 0.0f)
        {
            sequence.AppendInterval(totalSecs);
        }

        int initialDisplayValue = this.value;
        // Counts above 10 are clamped, so large grants still finish counting within 10 × 0.07 −
        // 0.07 = 0.63 s with the default interval.
        float duration = Mathf.Clamp(howMany, 0, 10) * this.animationInterval - this.animationInterval; // each time we update the value we wait for animationInterval seconds to display another lifeFly, but after the last one there isn't any wait so subtract one animationInterval from the total
        sequence.Append(DOTween.To(UpdateValue, initialDisplayValue, initialDisplayValue + howMany, duration));
        
        sequence.AppendCallback(()=> // force display value, to account for case when not all lifeFly hits they target during animation
        {
            UpdateValue(initialDisplayValue + howMany);
        });

        if (syncAfter)
        {
            sequence.AppendInterval(0.05f);
            // With syncAfter set, a short pause follows and then UserInterface resyncs all
            // displays.
            sequence.AppendCallback(delegate { UserInterface.GetInstance().SyncDisplays(true); });
        }
        
        // Raised last, after the final value and any resync, so listeners see the finished count.
        sequence.AppendCallback(delegate { FireDialogFinishedUpdatingEvent(); });

        sequence.Play();

        return GetAddAnimationDuration(howMany, hasInitialDelay, hasMoveDuration);
    }

    /// <summary>
    /// Uses the same formula as AddAnimated; pass false for both flags when no source rect was
    /// given, so the result matches the sequence that actually ran.
    /// </summary>
    public float GetAddAnimationDuration(int howMany, bool includeInitialDelay = true, bool includeMoveDuration = true)
    {
        float animationDuration = Mathf.Clamp(howMany, 0, 10) * this.animationInterval - this.animationInterval; // each time we update the value we wait for animationInterval seconds to display another lifeFly, but after the last one there isn't any wait so subtract one animationInterval from the total

        if (includeInitialDelay)
        {
            animationDuration += this.animationInitialDelay;
        }

        if (includeMoveDuration)
        {
            animationDuration += this.animationMoveDuration;
        }

        return animationDuration;
    }

    private void UpdateValue(float newValue)
    {
        // DOTween drives a float between the two integers; rounding it and going through
        // TryUpdateDisplayValue gives one label update and pulse per whole step.
        this.value = Mathf.RoundToInt(newValue);

        TryUpdateDisplayValue();
    }

    private Sequence sequenceMinusOne;

    private void ShowMinusOne()
    {
        // Kill(false) stops the running sequence without completing it, so its hide callback does
        // not run, and the same image is reset and reused below.
        if (this.sequenceMinusOne != null)
        {
            this.sequenceMinusOne.Kill(false);
        }

        // The start position matches UpdateMinusOne's lerp origin, and zero scale lets the image
        // pop in over 0.05 s.
        this.imageMinusOne.rectTransform.anchoredPosition = new Vector2(-15f, -90f);
        this.imageMinusOne.rectTransform.localScale       = Vector3.zero;
        this.imageMinusOne.color                          = this.imageMinusOne.color.SetAlpha(0.7f);

        this.imageMinusOne.gameObject.SetActive(true);
        
        this.sequenceMinusOne = DOTween.Sequence();
        this.sequenceMinusOne.Append(this.imageMinusOne.rectTransform.DOScale(Vector3.one, 0.05f).SetEase(Ease.OutQuad));
        // Over 0.6 s the image slides from y −90 to −240 while its alpha goes from 1 to 0; the 0.7
        // alpha set above lasts only through the scale-in.
        this.sequenceMinusOne.Append(    DOTween.To(UpdateMinusOne, 0.0f, 1.0f, 0.60f).SetEase(Ease.Linear));
        this.sequenceMinusOne.AppendCallback(()=>
                                             {
                                                 this.imageMinusOne.gameObject.SetActive(false);
                                             });
        this.sequenceMinusOne.Play();
    }

    public void StopMinusOne()
    {
        if (this.sequenceMinusOne != null)
        {
            this.sequenceMinusOne.Kill(false);
        }
        
        this.imageMinusOne.gameObject.SetActive(false);
    }
    
    private void UpdateMinusOne(float lerpValue)
    {
        this.imageMinusOne.rectTransform.anchoredPosition = Vector2.Lerp(new Vector2(-15f,  -90f), 
                                                                         new Vector2(-15f, -240f),
                                                                         lerpValue);
        this.imageMinusOne.color = this.imageMinusOne.color.SetAlpha(1.0f - lerpValue);
    }
}
