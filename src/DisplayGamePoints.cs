/*
 * Counts down a level's points as level time runs. Each frame the slider shows how much of the
 * current point's time window is left. When Game.levelTime passes that point's threshold, its icon
 * dims to grey and the next window starts there. Reset runs on enable: it restores full points,
 * loads the level's thresholds and turns the icons white again.
 */
using UnityEngine;
using UnityEngine.UI;


public class DisplayGamePoints : GenericDialog {

	public Image[] points;
	public Image slider;
	public Image sliderBg;

	private float[] timesForLevel;
	private float pointStartTime;
	private int currentPoints = EconomySettings.MAX_POINTS;


	private void OnEnable() {
		Reset();
	}

	private void LateUpdate() {
		if (currentPoints == 0) {
			return;
		}

		float timeInSeconds = Game.levelTime;
		// The highest remaining point is checked first, so points are lost from the end of the
		// arrays downward.
		float pointNextTimeInSeconds = timesForLevel[currentPoints - 1];

		if (pointNextTimeInSeconds - pointStartTime == 0)
		{
			slider.fillAmount = 1;
		}
		else
		{
			// Example: a window from 0 to 20 s at 5 s gives a fill of 1 - 5/20 = 0.75.
			slider.fillAmount = Mathf.Clamp(1.0f - ((timeInSeconds - pointStartTime) / (pointNextTimeInSeconds - pointStartTime)), 0.0f, 1.0f);
		}

		if (timeInSeconds > pointNextTimeInSeconds) {         
		   Graphic point = points[currentPoints - 1];
		   point.CrossFadeColor(new Color(30.0f/255.0f, 30.0f/255.0f, 30.0f/255.0f, 1), 0.1f, true, false);			

			currentPoints--;
			pointStartTime = pointNextTimeInSeconds;
		}
	}


	public void Reset () {
		currentPoints = EconomySettings.MAX_POINTS;
		pointStartTime = 0.0f;

		if (Game.currentLevelNumber > 0) {
			timesForLevel = Economy.GetPointTimesForLevel(Game.currentLevelNumber);
		} else {
			timesForLevel = new float[5];
		}
		
		for(int i=0; i<points.Length; i++) {
			Graphic point = points[i];
			point.CrossFadeColor(Color.white, 0, true, false);
		}

		slider.fillAmount = 1;
	}
	
	public override void Show() {
		base.Show();
		slider.gameObject.SetActive(true);
		sliderBg.gameObject.SetActive(true);
	}
	
	public override void Hide() {
		base.Hide();
		slider.gameObject.SetActive(false);
		sliderBg.gameObject.SetActive(false);
	}
}
