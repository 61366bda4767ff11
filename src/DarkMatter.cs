/*
 * Keeps the first instance alive across scene loads and destroys any later duplicates.
 */
using UnityEngine;

public class DarkMatter : MonoBehaviour {
	private static bool instanceFound = false;

	void Awake() {
		if(instanceFound == true) {
			Destroy(gameObject);
		} else {
			instanceFound = true;
			DontDestroyOnLoad(gameObject);
		}
	}
}
