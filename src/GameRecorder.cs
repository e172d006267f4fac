/*
 * Records one ball state per physics step, plus each completed touch swipe, into an in-memory XML
 * document. When recording stops, it writes the document to a per-level file under
 * persistentDataPath. StartRecording builds the GameRecord root with BallData and TouchData
 * children. FixedUpdate appends a "b" element each step and a "t" element when a touch ends, and
 * StopRecording saves and drops the document. GameRecorderPlayer reads the same file name and
 * element layout.
 */
using UnityEngine;
using System;
using System.Xml;

public class GameRecorder : MonoBehaviour {
	public Canvas currentCanvas;
	public bool isRecording = false;
	/// <summary>
	/// Index of the next "b" element. A touch's "f" attribute refers to this index, so playback can
	/// line swipes up with ball frames.
	/// </summary>
	private int recordFrameCount;


	// temporary touch recording variables
	private bool tempFlickBegan=false;
	private int tempTouchStartFrame;
	private Vector3 tempTouchStart = Vector3.zero;

	// xml related variables
	private XmlDocument xmlDocument;
	private XmlNode rootNodeBallData;
	private XmlNode rootNodeTouchData;
	private string fileName;
	private string filePath;
    

	private void OnEnable(){
		Init ();
	}
	
	private void OnDisable(){
		isRecording = false;
	}

	/// <summary>
	/// The file name is fixed when the component is enabled, e.g. level name "Level.03" gives
	/// "GameRecording_Level03.xml".
	/// </summary>
	private void Init(){
		isRecording = false;
		filePath = Application.persistentDataPath + "/";
		fileName = "GameRecording_" + Game.currentLevelName;
		fileName = fileName.Replace(".", string.Empty) + ".xml";
	}

	private void FixedUpdate(){		
		if(isRecording)
		{			
			Vector3 position;
			Quaternion rotation;
			Vector3 velocity;
			Vector3 angularVelocity;
			bool hasTouchData;
			Vector3 touchPos;
			Utils.TouchState touchState;
			BallBehaviour.GetInstance().GetRecordData(out position, out rotation, out velocity, out angularVelocity, out hasTouchData, out touchPos, out touchState);

			// record touch
			if(hasTouchData)
			{
				// A later begin before any end overwrites the pending one, and an end with no
				// pending begin is skipped.
				if(touchState == Utils.TouchState.touchBegin)
				{
					tempFlickBegan = true;
					tempTouchStartFrame = recordFrameCount;
					tempTouchStart = touchPos;
				}
				else if(touchState == Utils.TouchState.touchEnd)
				{
					if(tempFlickBegan)
					{
						tempFlickBegan = false;

						Vector3 touchStart = ConvertTouchPosToScreenRelative(tempTouchStart);
						Vector3 touchEnd = ConvertTouchPosToScreenRelative(touchPos);
						// Counts physics steps between begin and end, e.g. 0.02 s steps from frame
						// 10 to frame 25 give 0.3.
						float duration = Time.fixedDeltaTime * (recordFrameCount-tempTouchStartFrame);

						XmlNode nodeTouch = xmlDocument.CreateElement("t");
						CreateAttribute(xmlDocument, nodeTouch, "f", tempTouchStartFrame.ToString());
						CreateAttribute(xmlDocument, nodeTouch, "posS", Utils.Vector3ToString(touchStart));
						CreateAttribute(xmlDocument, nodeTouch, "posE", Utils.Vector3ToString(touchEnd));
                        // Invariant culture keeps "." as the decimal separator on every device
                        // locale, matching the parse in GameRecorderPlayer.
                        CreateAttribute(xmlDocument, nodeTouch, "dur", Utils.RoundFloat(duration,5).ToString("F5", System.Globalization.CultureInfo.InvariantCulture));
						rootNodeTouchData.AppendChild(nodeTouch);			
					}
				}
			}

			// record other data
			XmlNode nodeBall = xmlDocument.CreateElement("b");
			CreateAttribute(xmlDocument, nodeBall, "pos", Utils.Vector3ToString(position));
			CreateAttribute(xmlDocument, nodeBall, "rot", Utils.QuaternionToString(rotation));
			CreateAttribute(xmlDocument, nodeBall, "vel", Utils.Vector3ToString(velocity));
			CreateAttribute(xmlDocument, nodeBall, "avel", Utils.Vector3ToString(angularVelocity));
			rootNodeBallData.AppendChild(nodeBall);	
			recordFrameCount++;
		}
	}

	/// <summary>
	/// Turns pixels into fractions of the screen size, e.g. x of 540 on a 1080-wide screen gives
	/// 0.5; z is left unchanged.
	/// </summary>
	private Vector3 ConvertTouchPosToScreenRelative(Vector3 touchPos){
		touchPos.x = (touchPos.x/Screen.width);
		touchPos.y = (touchPos.y/Screen.height);
		return touchPos;
	}
	
	
	/// <summary>
	/// Any previous unsaved document is discarded.
	/// </summary>
	public void StartRecording(){
		isRecording = true;
		recordFrameCount = 0;
		tempFlickBegan = false;
        
		//create xml document
		if(xmlDocument != null) xmlDocument = null;
		xmlDocument = new XmlDocument();

		//root xml document node
		XmlNode rootNode = xmlDocument.CreateElement("GameRecord");
		xmlDocument.AppendChild(rootNode);

		//ball data root node
		rootNodeBallData = xmlDocument.CreateElement("BallData");
		rootNode.AppendChild(rootNodeBallData);

		//touch data root node
		rootNodeTouchData = xmlDocument.CreateElement("TouchData");
		rootNode.AppendChild(rootNodeTouchData);
	}
	
	/// <summary>
	/// Does nothing unless recording. Otherwise it overwrites the level's file and releases the
	/// document.
	/// </summary>
	public void StopRecording(){
		if(isRecording)
		{
			isRecording = false;
			xmlDocument.PreserveWhitespace = true;

            float startTime = Time.realtimeSinceStartup;            
			xmlDocument.Save(filePath + fileName);

            Debug.Log("GameRecorder -> StopRecording - saving xml took: " + (Time.realtimeSinceStartup - startTime).ToString("f9") + " path:" + filePath + fileName);
            xmlDocument.RemoveAll();
			xmlDocument = null;
		}
	}

	private void CreateAttribute(XmlDocument xmlDoc, XmlNode parentXmlNode, string attributeName, string attributeValue)
	{
		XmlAttribute att = xmlDoc.CreateAttribute(attributeName);
		att.Value = attributeValue;
		parentXmlNode.Attributes.Append(att);
	}
}
