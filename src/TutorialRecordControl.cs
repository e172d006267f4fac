/*
 * Record and replay UI for the tutorial, driving a GameRecorder and a GameRecorderPlayer. The
 * buttons call OnRec and OnPlay, and UpdateButtonsStates sets interactability, status text and the
 * play or stop sprite from the recorder flags. While the controls are shown, Update watches
 * playback and refreshes the buttons when it ends by itself. Disabling the object clears both
 * flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TutorialRecordControl : MonoBehaviour {

	public GameRecorder gameRecorder;
	public GameRecorderPlayer gameRecorderPlayer;

	[Space(10)]
	public Button buttonRec;
	public Button buttonPlay;
	public Text textStatus;
	public Image buttonPlayImage;
	public Sprite spritePlay;
	public Sprite spriteStop;

    private bool showControlsButtons;
    private bool playStarted;

    void OnDisable()
    {
        StopAll();
    }

	void Update(){
		if (!showControlsButtons)
			return;

		// Two-state edge detection: playStarted goes up once playback is seen, and on the falling
		// edge UpdateButtonsStates runs once so the buttons go back after playback ends.
		if (!playStarted) {
			if (gameRecorderPlayer.isPlaying){
				playStarted = true;
			}
		} else {
			if (!gameRecorderPlayer.isPlaying){
				playStarted = false;
				UpdateButtonsStates();
			}
		}

	}

	public void RefreshRecording(){
		gameRecorderPlayer.RefreshRecord ();
		UpdateButtonsStates ();
	}

	public void OnRec(){

		if (gameRecorder.isRecording) {
			gameRecorder.StopRecording ();
			// The stopped recording is reloaded three frames later in RefreshLater rather than
			// right away.
			StartCoroutine (RefreshLater());
		} else {
			gameRecorder.StartRecording ();
		}
		UpdateButtonsStates ();
	}

	public void OnPlay(){
		// Plays the user's own recording rather than the one from resources and resumes
		// afterwards; PlayFromResources sets both flags the other way.
		gameRecorderPlayer.loadFromResources = false;
		gameRecorderPlayer.resumeAfterPlay = true;
		if (gameRecorderPlayer.isPlaying) {			
			gameRecorderPlayer.Stop ();
		} else {
			gameRecorderPlayer.Play (true, true);
		}
		UpdateButtonsStates ();
	}

	public void PlayFromResources(){
		gameRecorderPlayer.loadFromResources = true;
		gameRecorderPlayer.resumeAfterPlay = false;
		gameRecorderPlayer.Play (false, true);
	}

	IEnumerator RefreshLater(){
		yield return null;
		yield return null;
		yield return null;
		gameRecorderPlayer.RefreshRecord ();
		UpdateButtonsStates ();
	}

	public void UpdateButtonsStates () {

		// Play needs no recording in progress and an available record; Rec is blocked during
		// playback. The sprite is reset to play and set to stop only while playing.
		buttonPlay.interactable = !gameRecorder.isRecording && gameRecorderPlayer.isAvailable;
		buttonRec.interactable = !gameRecorderPlayer.isPlaying;
		buttonPlayImage.sprite = spritePlay;

		if (gameRecorder.isRecording) {
			textStatus.text = "REC";
			textStatus.color = Color.red;
		} else if (gameRecorderPlayer.isPlaying) {
			textStatus.text = "PLAY";
			textStatus.color = Color.green;
			buttonPlayImage.sprite = spriteStop;
		} else {
			textStatus.text = string.Empty;
		}
	}

	public void ShowControls(bool show){
		showControlsButtons = show;
		buttonPlay.gameObject.SetActive (show);
		buttonRec.gameObject.SetActive (show);
		textStatus.gameObject.SetActive (show);
	}

	public void StopAll(){
		gameRecorder.isRecording = false;
		gameRecorderPlayer.isPlaying = false;
	}
}
