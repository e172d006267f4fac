/*
 * Shows a best time as mm:ss. plus hundredths in two labels, and drains a slider as the running
 * level time approaches that best time.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayGameBestTime : GenericDialog
{
    public Text minsecText;
    public Text hundredsText;
    public Image slider;
    public Image sliderBg;

    private float displayTime = 0.0f;

    private void LateUpdate()
    {
        // Until SetTime stores a non-zero time the slider is left alone, which also avoids
        // dividing by zero below.
        if (this.displayTime == 0.0f)
        {
            return;
        }

        float levelTime = Game.levelTime;
        // Fraction of the best time still left: with a 40 s best and 10 s played the fill is 0.75,
        // and it stays at 0 once level time passes the best.
        this.slider.fillAmount = Mathf.Clamp((this.displayTime - levelTime)/this.displayTime, 0.0f, 1.0f);
    }

    private void UpdateTime(float timeInSeconds)
    {
        int min, sec, hundreds;
        Utils.GetSplitedTime(timeInSeconds, out min, out sec,out hundreds);

        // The 00 format pads each part, so 5 minutes 7 seconds shows as 05:07.
        this.minsecText.text       = min.ToString("00") + ":" + sec.ToString("00") + ".";
        this.hundredsText.text     = hundreds.ToString("00");
    }

    public void Reset()
    {
        UpdateTime(0.0f);
        this.slider.fillAmount = 1.0f;
    }
    public void SetTime(float timeInSeconds)
    {
        this.displayTime = timeInSeconds;
        UpdateTime(timeInSeconds);
    }
    public override void Show()
    {
        base.Show();
        this.slider.gameObject.SetActive(true);
        this.sliderBg.gameObject.SetActive(true);
    }
    public override void Hide()
    {
        base.Hide();
        this.slider.gameObject.SetActive(false);
        this.sliderBg.gameObject.SetActive(false);
    }
}
