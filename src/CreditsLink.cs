/*
 * Opens linkUrl only while the level is in its splash state, and only when one finger both starts
 * and ends its touch inside this object's 2D collider; it also sets the level's urlOpened flag.
 */
using UnityEngine;

[ RequireComponent( typeof( Collider2D ) ) ]
public class CreditsLink : MonoBehaviour {

	public string linkUrl;

	/// <summary>
	/// Finger id of the touch that began on the link; -1 means no touch is being tracked.
	/// </summary>
	private int touchedBy = -1;

	void Start() {
		Singleton<InputHandler>.Instance.TouchStart += TouchStart;
		Singleton<InputHandler>.Instance.TouchEnd += TouchEnd;
	}

	private void TouchStart( TouchInfo touch ) {

		if( Singleton<Level>.Instance.inSplash == false )
			return;

		Vector3 targetPoint = Camera.main.ScreenToWorldPoint( touch.position );

		if( collider2D.OverlapPoint( targetPoint ) )
			touchedBy = touch.fingerId;
	}

	private void TouchEnd( TouchInfo touch ) {

		if( Singleton<Level>.Instance.inSplash == false )
			return;

		if( touch.fingerId == touchedBy ) {
			Vector3 targetPoint = Camera.main.ScreenToWorldPoint( touch.position );
			if( collider2D.OverlapPoint( targetPoint ) ) {
				Singleton<Level>.Instance.urlOpened = true;
				Application.OpenURL( linkUrl );
			}
			touchedBy = -1;
		}
	}
}
