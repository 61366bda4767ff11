/*
 * Rotates this needle each frame by the absolute forward speed of the target car. The target
 * defaults to the first player's transform when none is set.
 */
using UnityEngine;

public class spdMeter : MonoBehaviour {
	private MCar targetCar;
	public	Transform target;
	protected float hiSpeed;
	float rot = 10;
	// Use this for initialization
	void Start () {
		if (!target) {
			target =  GameObject.Find("WaypointMaster").GetComponent<RaceData>().players[0].transform;
		}
		if (target) {
			targetCar = target.GetComponent<MCar>();
			hiSpeed = targetCar.highSpeed * 1.3f;
		}
	}

	// Update is called once per frame
	void Update () {
		if (targetCar) {
			// 0 speed gives 10 degrees and hiSpeed gives -190. At the car's highSpeed the needle
			// reads about -143.8, since hiSpeed is 1.3 times larger.
			rot = 10 - 200*(Mathf.Abs(targetCar.forwardSpeed)/hiSpeed);
		}
		transform.localEulerAngles = new Vector3(0f,0f,rot);
	}
}
