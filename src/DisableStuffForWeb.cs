/*
 * Deactivates this game object at Awake when running in the web player.
 */
using UnityEngine;

public class DisableStuffForWeb : MonoBehaviour {
	void Awake() {
		if (Application.isWebPlayer)
			gameObject.SetActive(false);
	}
}
