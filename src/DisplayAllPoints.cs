/*
 * Points counter widget: Update copies a public target value into the label whenever it changes
 * and pulses it. Unlike the lives and wildcards counters it subscribes to no economy event. It
 * therefore picks up Economy.totalPoints only in Start, SetSyncWithEconomy(true) and
 * SyncWithEconomyOnce. Otherwise the value moves through Add, or through AddAnimated, which tweens
 * it after optional flying point icons and returns the animation length.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DisplayAllPoints : GenericDialog
{
    public Button button;
    public Image background;
    public Text label;
    
    [Space(10)]
    public Image icon;
    
    [Space(10)] 
    public AnimationResourceFlow animationFlow;

    [Space(10)]
    public int value = 888; // used to set initial value from inspector
    private int  displayedValue = -1; // used to detect changes in displayed value
    /// <summary>
    /// Read only in Start and SetSyncWithEconomy; it does not block SyncWithEconomyOnce, which
    /// copies the economy total unconditionally.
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
            this.value = Economy.totalPoints;
        }

        this.displayedValue = this.value;
        this.label.text     = this.displayedValue.ToString();
    }

    private void Update()
    {
        TryUpdateDisplayValue();
    }

    private void TryUpdateDisplayValue()
    {
        if (this.displayedValue != this.value)
        {
            this.displayedValue = this.value;
            this.label.text = this.displayedValue.ToString();
            
            DoAnimationPulseScale(this.label, 1.5f, 1.0f, this.animationValueDuration);
        }
    }

    /// <summary>
    /// Turning sync on pulls the current total at once; turning it off leaves the target where it
    /// is.
    /// </summary>
    public void SetSyncWithEconomy(bool state)
    {
        this.syncWithEconomy = state;

        if (this.syncWithEconomy)
        {
            this.value = Economy.totalPoints;
        }
    }

    public void SyncWithEconomyOnce()
    {
        this.value = Economy.totalPoints;
    }

    public void Add(int howMany)
    {
        // Changes only the target; the label catches up on the next Update.
        this.value += howMany;
    }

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
                audioClip = Audio.GetInstance().soundPoint;
            }

            this.animationFlow.Show(SpriteManager.GetInstance().spriteIconPoint, from, this.icon.rectTransform, howMany, flowSize, audioClip, 1.0f);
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
        // With the default interval, 20 points clamp to 10 steps, giving 10 × 0.07 − 0.07 = 0.63 s
        // of counting.
        float duration = Mathf.Clamp(howMany, 0, 10) * this.animationInterval - this.animationInterval; // each time we update the value we wait for animationInterval seconds to display another lifeFly, but after the last one there isn't any wait so subtract one animationInterval from the total
        sequence.Append(DOTween.To(UpdateValue, initialDisplayValue, initialDisplayValue + howMany, duration));
        
        sequence.AppendCallback(()=> // force display value, to account for case when not all lifeFly hits they target during animation
        {
            UpdateValue(initialDisplayValue + howMany);
        });

        if (syncAfter)
        {
            sequence.AppendInterval(0.05f);
            sequence.AppendCallback(delegate { UserInterface.GetInstance().SyncDisplays(true); });
        }
        
        sequence.Play();

        // Delay and move time are added only when a source rect was given, and the 0.05 s
        // syncAfter pause is left out. For example, with from set and howMany 3 the result is 0.4
        // + 0.2 + 0.14 = 0.74 s.
        float animationDuration = duration;
        if (hasInitialDelay)
        {
            animationDuration += this.animationInitialDelay;
        }

        if (hasMoveDuration)
        {
            animationDuration += this.animationMoveDuration;
        }
        
        return animationDuration;
    }

    private void UpdateValue(float newValue)
    {
        // Called on each tween step; rounding means the label changes and pulses only on
        // whole-number values.
        this.value = Mathf.RoundToInt(newValue);

        TryUpdateDisplayValue();
    }
}
