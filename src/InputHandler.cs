/*
 * Turns Unity touches into start, move, tap and end events, keeping one TouchInfo per finger id
 * from the frame it appears until the frame it ends or is cancelled. Each frame Update finds or
 * creates the record, updates it and raises the event for the touch phase. A finished touch raises
 * TouchTap before TouchEnd, then its record is dropped. Escape quits the application.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchInfo
{

	public int fingerId;
	public Vector2 startPosition;
	public float startTime;
	public Vector2 position;
	public Vector2 deltaPosition;
	public TouchPhase phase;

	public TouchInfo(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
	{
		this.fingerId = fingerId;
		this.position = position;
		this.startPosition = position;
		this.deltaPosition = deltaPosition;
		this.phase = phase;
		this.startTime = Time.time;
	}
	
	public TouchInfo(Touch touch) : this(touch.fingerId, touch.position, touch.deltaPosition, touch.phase) {}

	public void SetTouchInfo(Touch touch) {
		this.phase = touch.phase;
		this.SetTouchInfo(touch.position);
	}

	/// <summary>
	/// After creation deltaPosition is measured from the position stored last time rather than
	/// taken from Unity's touch.
	/// </summary>
	public void SetTouchInfo(Vector2 position){
		this.deltaPosition = position - this.position;
		this.position = position;
	}

}

public class InputHandler : Singleton<InputHandler>
{

	public event TouchEvent TouchStart;
	public event TouchEvent TouchEnd;
	public event TouchEvent TouchMove;
	public event TouchEvent TouchTap;

	private const float DPI_DEFAULT = 96f;
	private const float DPI_TO_MM = 0.03937f;
	private List<TouchInfo> touchInfoList = new List<TouchInfo>();
	private bool mouseDown = false;

	private float tapRange = 3f;
	private float tapTime = .5f;

	protected InputHandler() {}

	private void Update()
	{
		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			TouchInfo touchInfo = GetTouchInfo(touch.fingerId);
			if(touchInfo == null){
				touchInfo = new TouchInfo(touch);
				touchInfoList.Add(touchInfo);
			} else {
				touchInfo.SetTouchInfo(touch);
			}

			if (touch.phase == TouchPhase.Began) {
				if(TouchStart != null) TouchStart(touchInfo);
			} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
				if(TouchMove != null) TouchMove(touchInfo);
			} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled){
				if (TouchTap != null) {
					// Screen.dpi is 0 when Unity cannot tell the density, hence the 96 fallback;
					// at 326 dpi a millimetre is about 12.8 pixels, so the 3 unit tap range is
					// about 38 pixels.
					float mm = (Screen.dpi == 0 ? DPI_DEFAULT : Screen.dpi) * DPI_TO_MM;

					float distance = Vector2.Distance(touchInfo.position, touchInfo.startPosition) / mm;
					// A tap must end within tapTime seconds and within tapRange units of its
					// start, one unit being dpi * DPI_TO_MM pixels, a millimetre; at the 96 dpi
					// fallback a unit is about 3.78 pixels.
					if(Time.time - touchInfo.startTime <= tapTime && distance <= tapRange)
					{
						TouchTap(touchInfo);
					}
				}
				if(TouchEnd != null) TouchEnd(touchInfo);
				// Dropping the record lets a reused finger id start fresh with a new start
				// position and time.
				touchInfoList.Remove(touchInfo);
			}
		}

		if(Input.GetKeyDown(KeyCode.Escape) == true) {
			Application.Quit();
		}

	}

	private TouchInfo GetTouchInfo(int touchId){
		foreach(TouchInfo info in touchInfoList){
			if(info.fingerId == touchId) return info;
		}
		return null;
	}

}
