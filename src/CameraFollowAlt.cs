/*
 * Positions a chase camera on a target car in one of three views cycled with C: a damped follow
 * from behind, a hood mount, or straight down. During the intro, any key resets the child camera,
 * starts the countdown and starts every player's engine. In the behind view, speed pushes the
 * camera back, a ray pulls it in front of obstacles, and nitro widens the field of view and drives
 * the GUI speed lines.
 */
using UnityEngine;

public class CameraFollowAlt : MonoBehaviour {
	public float camdistintro;
	public float camIntroDistMax = 40;
	
	public Transform target;
	
	public float height 		= 2.0f;
	public float MinHeight 		= 2;
	public float MaxHeight 		= 10;
	public float HeightIncrements = 0.5f;
	
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	
	public float targetHeight = 1.5f;
	
	public bool GTA_cam;
	public float GTA_cam_height = 20;
	
	public 	float distance 		= 7f;
	private float dist2 		= 7f;
	public 	float MinDistance 	= 5;
	public 	float MaxDistance 	= 20;
	public 	float DistanceIncrements = 0.1f;
	
	
	public enum	camType{Behind,Hood,GTA};
	public 		camType cameraView;

	protected float cameraRotating;
	
	protected float hiSpeed = 100;
	protected MCar		_car;

	private inGameGui	_GUI;
	private Camera _cam;

	protected float nitroFovTime;
	private float _lastAm;

	void Start () {
		Globals.introCameraView = true;
		
		_GUI = GameObject.Find("_InGameGUI").GetComponent<inGameGui>();
		if(!_GUI){
			Debug.LogError("GUI je NULL");
		}
		_GUI._predraceScreen.localPosition = new Vector3(0,0,1026);
		_GUI._inGameGUI.localPosition	   = new Vector3(0,0,-1	);

		if (!target){ 
			// Without an assigned target, the first entry of RaceData's players is followed, and
			// its MCar supplies hiSpeed for the speed-based scaling below.
			target = GameObject.Find("WaypointMaster").GetComponent<RaceData>().players[0].transform;
		}

		if(target){
			_car = target.GetComponent<MCar>();
			
			hiSpeed = _car.highSpeed;
		}

		_cam = transform.FindChild("CameraObj").GetComponent<Camera>();
	}
	
	void LateUpdate () {

		if(Input.GetKeyDown(KeyCode.C)){
			switch(cameraView){
			case camType.Behind:
				cameraView = camType.Hood;
				_cam.fov = 60f;
				break;
			case camType.Hood:
				cameraView = camType.GTA;
				_cam.fov = 60f;
				break;
			case camType.GTA:
				cameraView = camType.Behind;
				_cam.fov = 60f;
				break;
			}
		}
		
		if (Globals.introCameraView)
		{
			// Any key, including C, ends the intro: handheld shake is disabled and the camera
			// child returns to the rig's origin before the countdown and engines start.
			if(Input.anyKeyDown){
				Transform campos = transform.FindChild("CameraObj");
				campos.GetComponent<HandHoldCameraFX>().isEnabled = false;
				campos.localPosition = Vector3.zero;
				campos.localEulerAngles = Vector3.zero;
				
				_GUI.startCountDown();
				for (int x = 0; x < Globals.numberOfPlayers; x ++){
					GameObject.Find("WaypointMaster").GetComponent<RaceData>().players[x].startEngine();
				}
			}
		}
		else if(cameraView == camType.GTA)
		{
			if (!target) return;
			
			// Height grows with absolute speed, so with GTA_cam_height 20, hiSpeed 100 and speed
			// 50, dist2 is 20 + 0.5 * 30 = 35.
			if (_car) dist2 = GTA_cam_height + Mathf.Abs(_car.forwardSpeed)/hiSpeed*30;
			
			transform.position = new Vector3(target.position.x,target.position.y + dist2,target.position.z);
			transform.eulerAngles = new Vector3(90,0,0);
		}
		else if (cameraView == camType.Behind)
		{
			bool finalCAM = Globals.playerFinished || _car.dead;
			
			// Speed adds up to 1.5 units of distance at hiSpeed; negative speed pulls the camera
			// closer.
			if (_car) dist2 = distance + _car.forwardSpeed/hiSpeed*1.5f;
			
			if (!target) return;
			
			if (Input.GetKeyDown(KeyCode.M))
			{
				Globals.slomo = !Globals.slomo;
			}
			
			float wantedRotationAngle 	= target.eulerAngles.y;
			// Reversing faster than 15 flips the wanted angle, so the camera trails the car in its
			// direction of travel.
			if (_car.forwardSpeed < -15) {wantedRotationAngle+=180;}
			
			float wantedHeight 			= target.position.y + height;
			float currentRotationAngle 	= transform.eulerAngles.y;
			float currentHeight 		= transform.position.y;
			
			// Damp the rotation around the y-axis
			if (finalCAM)
			{
				// After finishing or dying, the camera orbits at 50 degrees per second at double
				// height, and collision correction is skipped.
				wantedRotationAngle = target.eulerAngles.y + cameraRotating;
				wantedHeight = target.position.y + height*2;
				cameraRotating += Time.deltaTime * 50;
			}
			currentRotationAngle = Mathf.LerpAngle (currentRotationAngle,wantedRotationAngle,rotationDamping*Time.deltaTime);
			
			currentHeight = wantedHeight;
			
			// Convert the angle into a rotation
			Quaternion currentRotation = Quaternion.Euler (0,currentRotationAngle,0);
			
			// Set the position of the camera on the x-z plane to:
			// distance meters behind the target
			transform.position = target.position;
			transform.position -= currentRotation * Vector3.forward * dist2;
			
			// Set the height of the camera
			transform.position = new Vector3(transform.position.x,currentHeight,transform.position.z);
			
			// Always look at the target
			Vector3 targetPos = target.position;
			targetPos.y += targetHeight;
			transform.LookAt (targetPos);
			
			// Camera collisions
			int layer = 1 << 10;
			RaycastHit hit;
			// The ray runs from the look point back toward the camera, hitting layer 10 only. On a
			// hit, the camera moves to the hit point and rises by 1.2 times the distance lost, so
			// 7 wanted and 4 left gives 3.6 up.
			if ( (!finalCAM)  && (Physics.Raycast (targetPos, -transform.forward, out hit, Vector3.Distance(transform.position, targetPos), layer))){
				Vector3 newCamPosition = hit.point;
				Vector3 direction = target.position - newCamPosition;
				float realDist = dist2 - direction.magnitude;
				
				newCamPosition.y += realDist*1.2f;
				
				transform.position = newCamPosition;
				transform.LookAt(targetPos);
			}
			
			// nitroFovTime ramps to 1 over one second of nitro and falls back to 0 twice as fast
			// afterwards.
			if(_car.nitroUsing > 0){
				nitroFovTime += Time.deltaTime;
				if(nitroFovTime > 1f)
					nitroFovTime = 1f;
			}else {
				nitroFovTime -= Time.deltaTime * 2;
				if(nitroFovTime < 0f)
					nitroFovTime = 0f;
			}
			
			
			// With speed 100 and a full ramp, am is 1 and fov becomes 75. The GUI is updated only
			// when am changes and is told to hide the lines once am returns to 0.
			float am = (_car.forwardSpeed / 100f) * nitroFovTime;
			
			if(_lastAm != am){
				_cam.fov = 60 + 15*am;
				Globals._inGameGui.updateNitroLines(am);
			}
			
			if(_lastAm != 0 && am == 0){
				Globals._inGameGui.disableNitroLines();
			}
			_lastAm = am;
			
		}
		else if (cameraView == camType.Hood)
		{
			transform.rotation = target.rotation;
			transform.position = target.position;
			transform.Translate(new Vector3(0,2.143573f,1.534241f)*0.5f);
		}
		
	}
}
