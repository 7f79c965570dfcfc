/*
 * Fires the DropDown trigger for a top title and DropUp otherwise.
 */
using UnityEngine;

public class TitleEntrance : MonoBehaviour {

	public bool isTop;

	// Use this for initialization
	void Start () {
		if (isTop) {
			GetComponent<Animator>().SetTrigger("DropDown");
		}
		else {
			GetComponent<Animator>().SetTrigger("DropUp");
		}
	}
}
