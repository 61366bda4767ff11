using UnityEngine;

public class wheelRotatingAnim : MonoBehaviour {
	public float spd = 300.0f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(Time.deltaTime*spd,0,0);
	}
}
