/*
 * Simulates a one-finger vertical swipe in the editor. Ten fixed points are replayed as one-touch
 * events through EventManager, one point per frame, while a GUITexture marker follows them.
 * Playback starts when the right mouse button is released or when TwoTouchEnd is received. It
 * fires a begin event, one move per point, then an end event at the last point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GestureSimulator : MonoBehaviour
{

	private GUITexture guiTexture;
	public float markerWidth = 80;

	// Use this for initialization
	void Start ()
	{
		guiTexture = GetComponent<GUITexture>();
		var rect = guiTexture.pixelInset;
		// Marker size in pixels is divided by the screen touch multiplier; the inset is offset by
		// half its size so the marker is centred.
		rect.width = markerWidth / Utils.GetScreenTouchMultiplier();
		rect.height = markerWidth / Utils.GetScreenTouchMultiplier();
		rect.x = -rect.width / 2;
		rect.y = -rect.width / 2;
		guiTexture.pixelInset = rect;

		createTouchList();
	}

	private List<Vector3> touches;
	private int currentTouchIdx;
	private bool simulate;

	// Update is called once per frame
	void Update ()
	{
		if(simulate) {
			if(currentTouchIdx < touches.Count) {
				EventManager.FireOneTouchMove(touches[currentTouchIdx]);
				guiTexture.enabled = true;
				// A GUITexture is placed in viewport space from 0 to 1, so pixel coordinates are
				// divided by the screen size.
				transform.position = new Vector3(touches[currentTouchIdx].x / Screen.width, touches[currentTouchIdx].y / Screen.height, 0);
				++currentTouchIdx;
			} else {
				simulate = false;
				// After the last move, currentTouchIdx equals the count, so the end event uses the
				// final point at idx-1.
				EventManager.FireOneTouchEnd(touches[currentTouchIdx-1]);
			}
		} else {
			guiTexture.enabled = false;
		}

		if(Input.GetMouseButtonUp(1) && !simulate && Application.isEditor) {
			currentTouchIdx = 0;
			simulate = true;
			// The begin event fires at index 0, and on the next frame the same point is sent again
			// as the first move.
			EventManager.FireOneTouchBegin(touches[currentTouchIdx]);
		}
	}

	void TwoTouchEnd(Vector3 touchPosition, float touchDistance) {
		if(!Application.isEditor) return;
		if(simulate) return;

		// The list is rebuilt so the points match the current screen size.
		createTouchList();

		currentTouchIdx = 0;
		simulate = true;
		EventManager.FireOneTouchBegin(touches[currentTouchIdx]);
	}

	void createTouchList() {
		touches = new List<Vector3>();
		var touch = new Vector3(Screen.width*0.7f, Screen.height*0.0f, 0);
		for(var t = 0; t < 10; ++t) {
			touches.Add(touch);
			var UNIT = 100f;
			// Starts at 70% of the width on the bottom edge and steps 100 units up each time; with
			// a multiplier of 1, y runs 0, 100, …, 900.
			touch += new Vector3(0, UNIT, 0) / Utils.GetScreenTouchMultiplier();
		}
	}

	

}
