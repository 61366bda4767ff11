using UnityEngine;

public class NitroLines : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		transform.localEulerAngles = new Vector3(0,180,Random.value * 360);
	}
}
