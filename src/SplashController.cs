/*
 * Runs the splash screen. A click in the top or bottom third of the screen closes the about pane
 * if it is open. Otherwise it fires every exit animator's "Exit" trigger, waits one second,
 * additively loads "main" and destroys this controller. Background objects are kept across the
 * load.
 */
using UnityEngine;
using System.Collections;

public class SplashController : MonoBehaviour {

	public Animator paneAnimator;

	private bool paneOpen = false;
	private bool gameStarted = false;

	public Animator[] exitAnimators;
	public GameObject[] backgroundObjects;

	void Awake() {
		foreach (GameObject backgroundObject in backgroundObjects) {
			DontDestroyOnLoad(backgroundObject);
		}
	}

	void Update() {
		if (gameStarted) {
			return;
		}

		if (Input.GetMouseButtonDown(0)) {
			if (Input.mousePosition.y < Screen.height/3 || Input.mousePosition.y > Screen.height - Screen.height/3) {
				if (paneOpen) {
					CloseAboutPane();
				}
				else {
					Exit();
					StartCoroutine(StartGame());
				}
			}
		}
	}

	IEnumerator StartGame() {
		// Set before the wait so that clicks during the delay are ignored.
		gameStarted = true;
		yield return new WaitForSeconds(1F);
		Application.LoadLevelAdditive("main");
		Destroy(gameObject);
	}
	
	public void OpenAboutPane() {
		paneAnimator.SetBool("Open", true);
		paneOpen = true;
	}

	public void CloseAboutPane() {
		paneAnimator.SetBool("Open", false);
		paneOpen = false;
	}

	void Exit() {
		foreach (Animator animator in exitAnimators) {
			animator.SetTrigger("Exit");
		}
	}
}
