/*
 * Keeps camera, ball and input tuning values in static fields that other code reads directly.
 * Start overwrites most of them with fixed values and reloads only torque power, gesture power and
 * the three apply flags through UserPrefs, passing each current value along. SaveValues writes
 * every field back; it runs when the app pauses and whenever an IMGUI helper here changes a value.
 */
using UnityEngine;

public class ConfigParams : MonoBehaviour
{
	public static float camDistance = 4;
	public static float camAngleVertical = 22f;
	public static float swipeForce = 1f;
	public static float ballMass = 5f;
	public static float touchSensitivity = 1.50f;
	public static float forcePower = 3f;
	public static float torquePower = 1f;
	public static float gesturePower = 1f;
	public static float forcePowerAir = 3f;
	public static float torquePowerAir = 1f;
	public static float forcePowerSlippery = 0.25f;
	public static float torquePowerSlippery = 1.5f;
	public static bool applyForce = true;
	public static bool applyTorque = false;
	public static bool applyGesturePower = false;
	public static float gravity = -9.81f;
	public static float ballDrag = 0.2f;

	void Start(){
		ballMass = 5;
		camDistance = 4;
		camAngleVertical = 20f;
		forcePower = 3.50f;

		torquePower = UserPrefs.getFloat("torquePower", torquePower);

		forcePowerAir = 0.4f;
		torquePowerAir = 0.3f;

		gesturePower = UserPrefs.getFloat("gesturePower", gesturePower);

		applyTorque = UserPrefs.getBool("applyTorque", applyTorque);
		applyForce = UserPrefs.getBool("applyForce", applyForce);
		applyGesturePower = UserPrefs.getBool("applyGesturePower", applyGesturePower);
		gravity = -9.81f;
		ballDrag = 0.1f	;

	}

	void SaveValues(){
		UserPrefs.setFloat("ballMass", ballMass);
		UserPrefs.setFloat("camDistance", camDistance);
		UserPrefs.setFloat("camAngleVertical", camAngleVertical);
		UserPrefs.setFloat("forcePower", forcePower);
		UserPrefs.setFloat("torquePower", torquePower);
		UserPrefs.setFloat("forcePowerAir", forcePowerAir);
		UserPrefs.setFloat("torquePowerAir", torquePowerAir);
		UserPrefs.setFloat("gesturePower", gesturePower);
		UserPrefs.setBool("applyTorque", applyTorque);
		UserPrefs.setBool("applyForce", applyForce);
		UserPrefs.setBool("applyGesturePower", applyGesturePower);
		UserPrefs.setFloat("gravity", gravity);
		UserPrefs.setFloat("ballDrag", ballDrag);
	}

	void OnApplicationPause(bool pauseStatus){
		if(pauseStatus){
			SaveValues();
		}
	}

	/// <summary>
	/// Lays out one row: with pos.x = 10 the label spans 10 to 110, the minus button 110 to 150,
	/// the value 150 to 210 and the plus button 210 to 250, all 40 high.
	/// </summary>
	void FloatControls(Vector2 pos, string label, float currentValue, float step, out float targetVar) {
		float tempFloat = currentValue;

		float heightButtons = 40.0f;
		float widthLabel = 100.0f;
		float widthValue = 60.0f;

		GUIStyle rightStyle = GUI.skin.GetStyle("Label");
		rightStyle.alignment = TextAnchor.LowerRight;

		GUI.Label( new Rect(pos.x, pos.y, widthLabel, heightButtons), label, rightStyle);

		if(GUI.Button( new Rect(pos.x + widthLabel, pos.y, heightButtons, heightButtons), "-")){
			tempFloat -= step;
			// Assigned before SaveValues so that, when the caller passes a static field as the out
			// argument, the saved value is already the new one.
			targetVar = tempFloat;
			SaveValues();
		}

		if(GUI.Button( new Rect(pos.x + widthLabel + heightButtons + widthValue, pos.y, heightButtons, heightButtons), "+")){
			tempFloat += step;
			targetVar = tempFloat;
			SaveValues();
		}

		// GetStyle hands back the skin's shared Label style, so each alignment is set just before
		// the label that needs it and stays on the skin afterwards.
		GUIStyle midStyle = GUI.skin.GetStyle("Label");
		midStyle.alignment = TextAnchor.MiddleCenter;

		GUI.Label( new Rect(pos.x + widthLabel + heightButtons , pos.y, widthValue, heightButtons), currentValue.ToString("f2"), midStyle);

		// Covers the no-click path, where the out parameter must still be assigned; targetVar then
		// equals currentValue.
		targetVar = tempFloat;

	}

	void BoolControls(Vector2 pos, string label, bool currentValue, out bool targetVar) {
		bool tempBool = currentValue;

		float height = 20.0f;
		float width = 180.0f;



		// The button text is the label followed by True or False, and a click flips the value.
		if(GUI.Button( new Rect(pos.x, pos.y, width, height), label+ currentValue)){
			tempBool = !tempBool;
			targetVar = tempBool;
			SaveValues();
		}


		targetVar = tempBool;
		
	}
}
