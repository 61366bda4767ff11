using UnityEngine;

public class FrontScreenCamera : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
		Globals.mainCamera = transform.FindChild("Main Camera");
		
	}
	
	// Update is called once per frame
	void Update () {
		transform.RotateAround(Vector3.up, -Time.deltaTime * 0.5f);	
	}
}
