/*
 * Replays a recording made by GameRecorder. RefreshRecord parses the XML, from a file under
 * persistentDataPath or from a TextAsset in Resources, into parallel lists. While playing, each
 * FixedUpdate pushes one recorded ball state to the ball and shows any swipe that is due through
 * TutorialInterface. Play reloads the lists if asked, can restart the level through Game.Respawn,
 * and rewinds to frame 0. Playback stops after the last ball entry and then resumes normal ball
 * movement if resumeAfterPlay is set.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System;

public class GameRecorderPlayer : MonoBehaviour {
	private string filePath;
	/// <summary>
	/// Resources path of a bundled recording, e.g. level number 3 gives
	/// "Recordings/GameRecording_Tutorial03".
	/// </summary>
	private string assetPath;

	public bool resumeAfterPlay = true;
	public bool loadFromResources;

	// values loaded from record file
	private List<Vector3> recordPosition;
	private List<Quaternion> recordRotation;
	private List<Vector3> recordVelocity;
	private List<Vector3> recordAngularVelocity;
	
	/// <summary>
	/// The four touch lists are parallel too, with entry i describing one swipe in file order.
	/// </summary>
	private List<int> recordTouchFrames;
	private List<Vector3> recordTouchStarts;
	private List<Vector3> recordTouchEnds;
	private List<float> recordTouchDurations;
	
	public bool isAvailable = false;
	public bool isPlaying = false;

	private int recordFrame = 0;
	/// <summary>
	/// Index of the next swipe to show; haveTouches turns false once every swipe has been shown.
	/// </summary>
	private int currentStepTouches = 0;
	private bool haveTouches = false;

	private void Start(){

	}

	private void OnEnable(){
		Init ();
	}
	
	/// <summary>
	/// Dropping the lists and isAvailable means a later Play with refreshRecord false plays nothing
	/// until the record is loaded again.
	/// </summary>
	private void OnDisable(){
		isPlaying = false;
		isAvailable = false;
		recordPosition = null;
		recordRotation = null;
		recordVelocity = null;
		recordAngularVelocity = null;
		recordTouchFrames = null;
		recordTouchStarts = null;
		recordTouchEnds = null;
		recordTouchDurations = null;
	}
	
	private void Init(){
		isPlaying = false;
		isAvailable = false;
		// Uses the same naming rule as GameRecorder, so a recording made on the current level is
		// found.
		filePath = "GameRecording_"+ Game.currentLevelName;
		filePath = filePath.Replace(".",string.Empty) + ".xml";		
		filePath = Application.persistentDataPath + "/" + filePath;

		assetPath = "Recordings/GameRecording_Tutorial" + Game.currentLevelNumber.ToString("00");
    }

	private void FixedUpdate(){

		// Play only starts when recordPosition has entries, and the end check below stops at its
		// count. This keeps recordFrame a valid index for all four ball lists.
		if(isPlaying)
		{
			// set the interpolated data from the record			
			BallBehaviour.GetInstance().SetManualData(recordPosition[recordFrame],recordRotation[recordFrame],recordVelocity[recordFrame],recordAngularVelocity[recordFrame]);

			// show swipes if any
			if(haveTouches)
			{
				// Only the next swipe is checked, so at most one swipe is shown per step and
				// swipes are expected in increasing frame order; e.g. a swipe at frame 20 shows at
				// recordFrame 16.
				if(recordFrame+4 >= recordTouchFrames[currentStepTouches])// 4 frames earlier, because the swipe line takes some time to reach the screen point
				{
					Vector3 touchPosStart = recordTouchStarts[currentStepTouches];
					Vector3 touchPosEnd = recordTouchEnds[currentStepTouches];
					float touchDuration = recordTouchDurations[currentStepTouches];
					TutorialInterface.ShowSwipe(touchPosStart, touchPosEnd, touchDuration, true);
					currentStepTouches++;
					if(currentStepTouches == recordTouchFrames.Count)
						haveTouches = false;
				}
			}

			// check if this is the last frame
			recordFrame++;
			// Playback ends right after the last entry has been applied.
			if(recordFrame == recordPosition.Count)
			{
				isPlaying = false;

				// resume automatically or not
				if(resumeAfterPlay)
					BallBehaviour.GetInstance().ResumeMovement();  
			}
		}
    }
	
	/// <summary>
	/// Nothing starts when no record is available or it has no ball frames. A restart requests an
	/// instant respawn through Game.Respawn before playback begins.
	/// </summary>
	public void Play(bool restartLevel = true, bool refreshRecord = true){
		if(refreshRecord)
			RefreshRecord();

		if(isAvailable && recordPosition.Count > 0)
		{
			if(restartLevel)
				Game.Respawn(true,0f);

			isPlaying = true;
			recordFrame = 0;
			currentStepTouches = 0;
			haveTouches = recordTouchFrames.Count > 0?true:false;
		}
	}
	
	/// <summary>
	/// Resumes ball movement regardless of resumeAfterPlay.
	/// </summary>
	public void Stop(){
		isPlaying = false;
        BallBehaviour.GetInstance().ResumeMovement();        
    }
	
	/// <summary>
	/// Builds fresh lists before loading, so a failed load leaves them empty and isAvailable false.
	/// </summary>
	public void RefreshRecord(){
		isAvailable = false;

		recordPosition = new List<Vector3>();
		recordRotation = new List<Quaternion>();
		recordVelocity = new List<Vector3>();
		recordAngularVelocity = new List<Vector3>();
		recordTouchFrames = new List<int>();
		recordTouchStarts = new List<Vector3>();
		recordTouchEnds = new List<Vector3>();
        recordTouchDurations = new List<float>();
		
		bool success = false;
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external entities and DTDs referenced by the file are not fetched.
        xmlDoc.XmlResolver = null;

		try
		{
			if(loadFromResources)
            {
                // Resources.Load returns null for a missing asset, which leaves success false
                // without an exception.
                TextAsset file = Resources.Load(assetPath) as TextAsset;
                if ( file != null )
                {
                    xmlDoc.LoadXml(file.text);
                    success = true;
                }
            }
			else
            {
				xmlDoc.Load(filePath);
				success = true;
            }

		}
        catch(IOException e)
        {
            // Each load failure is only logged, and the record stays unavailable.
            Debug.Log("GameRecorderPlayer -> RefreshRecord - no record found (IOException) : " + e.Message);
        }
        catch(System.IO.IsolatedStorage.IsolatedStorageException e)
        {
			Debug.Log("GameRecorderPlayer -> RefreshRecord - no record found (IsolatedStorageException) : " + e.Message);
        }
        catch
        {
            Debug.Log("GameRecorderPlayer -> RefreshRecord - no record found (Exception UNKNOWN)");
        }
            

		if(success)
		{
			XmlNode rootNode = xmlDoc.DocumentElement;

            // Only children named BallData and TouchData are read; any other child is skipped.
            foreach (XmlNode dataNode in rootNode.ChildNodes)
            {
                if (dataNode.Name == "BallData")
                {
                    foreach (XmlNode ballNode in dataNode)
                    {
                        recordPosition.Add(Utils.StringToVector3(ballNode.Attributes["pos"].Value));
                        recordRotation.Add(Utils.StringToQuaternion(ballNode.Attributes["rot"].Value));
                        recordVelocity.Add(Utils.StringToVector3(ballNode.Attributes["vel"].Value));
                        recordAngularVelocity.Add(Utils.StringToVector3(ballNode.Attributes["avel"].Value));
                    }
                }
                else if (dataNode.Name == "TouchData")
                {
                    foreach (XmlNode touchNode in dataNode)
                    {
                        recordTouchFrames.Add(int.Parse(touchNode.Attributes["f"].Value));
                        recordTouchStarts.Add(Utils.StringToVector3(touchNode.Attributes["posS"].Value));
                        recordTouchEnds.Add(Utils.StringToVector3(touchNode.Attributes["posE"].Value));
                        // Parsed with invariant culture to match how GameRecorder wrote the value.
                        recordTouchDurations.Add(float.Parse(touchNode.Attributes["dur"].Value, System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }

            Debug.Log("GameRecorderPlayer -> RefreshRecord - record found : frames = " + recordPosition.Count + ", touches = " + recordTouchFrames.Count);

            // The parsed values now live in the lists, so the XML tree is released.
            rootNode.RemoveAll();
            xmlDoc = null;
            isAvailable = true;
		}
	}
}
