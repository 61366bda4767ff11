using UnityEngine;

public class DarkMatter : MonoBehaviour {
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
}
