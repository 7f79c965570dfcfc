/*
 * Toggles the attached Animator's "Open" flag to show or hide the panel.
 */
using UnityEngine;

public class AboutPanel : MonoBehaviour {

	public void Open() {
		GetComponent<Animator>().SetBool("Open", true);
	}

	public void Close() {
		GetComponent<Animator>().SetBool("Open", false);
	}
}
