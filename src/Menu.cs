/*
 * Slides the title and two buttons vertically. Start registers handlers with the InputHandler
 * singleton and records each element's starting position with a speed factor of 1. While an
 * Interpolation is set, Update offsets every element from that recorded position by the
 * interpolated value times its speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : MonoBehaviour {
	
	public GUIElement title;
	public GUIElement playButton;
	public GUIElement settingsButton;
	public float slideTime;

	private Interpolation movement;
	private float menuPosition;
	private List<Transform> menuElements = new List<Transform>();
	private List<Vector3> menuElementPositions = new List<Vector3>();
	private List<float> menuElementSpeeds = new List<float>();

	void Start () {
		Singleton<InputHandler>.Instance.TouchStart += TouchStart;
		Singleton<InputHandler>.Instance.TouchMove += TouchMove;
		Singleton<InputHandler>.Instance.TouchEnd += TouchEnd;
		Singleton<InputHandler>.Instance.TouchTap += Tap;

		menuElements.Add(title.transform);
		menuElements.Add(playButton.transform);
		menuElements.Add(settingsButton.transform);

		foreach (Transform elm in menuElements) {
			menuElementPositions.Add(elm.transform.position);
			menuElementSpeeds.Add(1F);
		}
	}

	void Update () {
		if (movement != null) {
			menuPosition = movement.Value();

			// The final value is still applied this frame before the interpolation is dropped, so
			// elements land exactly at its end value.
			if (movement.Position() >= 1F) {
				movement = null;
			}

			for (int i = 0; i < menuElements.Count && i < menuElementPositions.Count; i++) {
				menuElements[i].position = menuElementPositions[i] + Vector3.up * menuPosition * menuElementSpeeds[i];
			}
		}
	}

	void Tap(TouchInfo touchInfo) {

	}

	void TouchStart(TouchInfo touchInfo) {
	}

	void TouchMove(TouchInfo touchInfo) {
	}

	void TouchEnd(TouchInfo touchInfo) {
	}
}
