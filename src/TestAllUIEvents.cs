/*
 * Adds each event description to the top of a text box, with the frame count and real time, capped
 * at 2000 characters.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestAllUIEvents : MonoBehaviour
{
	public Text textBox;

	public void NewEvent(string eventDescription) {
		textBox.text = "(" + Time.frameCount.ToString() + ")" + Time.realtimeSinceStartup.ToString("f6") + ": " + eventDescription + "\n" + textBox.text;
		if (textBox.text.Length > 2000) {
			// New entries are added at the front, so trimming drops the oldest text, possibly
			// cutting an old line partway.
			textBox.text = textBox.text.Substring(0, 2000);
		}
	}
}
