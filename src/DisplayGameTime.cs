/*
 * Writes Game.levelTime each frame as two-digit minutes and seconds in one label and hundredths in
 * another; Reset shows zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayGameTime : GenericDialog {

	public Text minsecText;
	public Text hundredsText;

	private void OnEnable() {
		Reset();
	}

	private void LateUpdate() {
		UpdateTime(Game.levelTime);
	}

	private void UpdateTime(float timeInSeconds) {
		int min, sec, cent;
		Utils.GetSplitedTime(timeInSeconds, out min, out sec, out cent);
		minsecText.text = min.ToString("00") + ":" + sec.ToString("00") + "."; 
		hundredsText.text = cent.ToString("00");
	}

	public void Reset () {
		UpdateTime(0.0f);
	}
}
