/*
 * Drives one car every frame. Update turns arrow keys or touch flags into smoothed steeringInput
 * and motorInput, or updateAI sets them for opponents, and it also handles nitro. FixedUpdate
 * turns those inputs into a simulated motor speed, a steering angle and wheel rotation, then has
 * each MWheel apply its forces through CarUpdate. Awake gives every MWheel a reference back to
 * this car, so it must run before any wheel update. Collisions bend and fade the car's own body
 * mesh and add damage. At 100 damage the car is dead, and FixedUpdate then only brakes it.
 * Pickups, waypoint triggers and the stuck timer all go through PlayerData and resetOnTrack.
 */
using UnityEngine;

[System.Serializable]
public class MCar : MonoBehaviour {
	/// <summary>
	/// Last alpha written into the mesh colors. Update compares it with colorAlpha, so the vertex
	/// colors are rewritten only when that value changes.
	/// </summary>
	private float currentColorAlpha;
	
	[Range(0.0f, 1.0f)]
	public float colorAlpha = 1f;
	
	/// <summary>
	/// Sets how much faster braking ramps the input than throttle does.
	/// </summary>
	private const float BRAKE_MULTIPLIER=10f;
	
	public Vector3 LocalRotsTest;
	public Transform wheelFL;
	public Transform wheelFR;
	public Transform wheelRL;
	public Transform wheelRR;
	public bool frontWheelSteering;
	public bool rearWheelSteering;
	public bool frontWheelDrive;
	public bool rearWheelDrive;
	public float minSteeringAngle;
	public float maxSteeringAngle;
	public float highSpeed;
	public float motorMass;
	public float motorDrag;
	public float maxAcceleration;
	public float maxMotorSpeed;
	public float minTorque;
	public float maxTorque;
	public Vector3 centerOfMass;
	public MWheel scriptWheelFL;
	public MWheel scriptWheelFR;
	public MWheel scriptWheelRL;
	public MWheel scriptWheelRR;
	public MWheel[] wheels;
	/// <summary>
	/// Both inputs stay within -1..1. Update or updateAI writes them, and FixedUpdate reads them.
	/// </summary>
	public float steeringInput;
	public float motorInput;
	public float motorTorque;
	public float motorAccel;
	/// <summary>
	/// Motor speed integrated in FixedUpdate and copied to the driven wheels. It is clamped between
	/// a third of maxMotorSpeed in reverse and maxMotorSpeed forward.
	/// </summary>
	public float motorSpeed;
	public float steeringAngle;
	public float timeBrakeLock;
	/// <summary>
	/// Velocity along the car's own forward axis, refreshed every FixedUpdate. A negative value
	/// means the car is rolling backwards.
	/// </summary>
	public float forwardSpeed;
	public float WP_dist;
	/// <summary>
	/// Hit distances of the right (d1) and left (d2) AI look-ahead rays. Each is zero when its ray
	/// misses.
	/// </summary>
	public float d1;
	public float d2;
	public Component[] allColliders;
	/// <summary>
	/// Cleared at the start of every FixedUpdate and set again by OnCollisionStay, so isColliding
	/// reports contact in the current physics step only.
	/// </summary>
	bool colliding;
	bool brakeLock;
	float lastBrakeLock;
	public Transform transformC;
	public bool dead = false;
	
	private LensFlareLight _lightStopL;
	private LensFlareLight _lightStopR;
	private LensFlareLight _lightRevL;
	private LensFlareLight _lightRevR;
	public Transform lightStopL;
	public Transform lightStopR;
	
	public Vector3 vel;
	private Mesh mesh;
	/// <summary>
	/// Undamaged copy made in Start. repairDamage blends the deformed vertices back toward it.
	/// </summary>
	private Mesh originalMesh;
	
	private Transform meshObj;
	
	public bool is_player=true;
	
	public float damage {
		get {
			return _damage;
		}
	}

	public PlayerData pData {
		get {
			return _playerData;
		}
	}

	public float nitroUsing {
		get {
			return _nitroUsing;
		}
	}
		
	/// <summary>
	/// Links each wheel script back to this car and zeroes the motor state. The four wheel
	/// transforms must be assigned, and each must carry an MWheel.
	/// </summary>
	public void Awake(){
		currentColorAlpha=colorAlpha;
		
		scriptWheelFL = wheelFL.GetComponent<MWheel>();
		scriptWheelFR = wheelFR.GetComponent<MWheel>();
		scriptWheelRL = wheelRL.GetComponent<MWheel>();
		scriptWheelRR = wheelRR.GetComponent<MWheel>();
		scriptWheelFL.car = this;
		scriptWheelFR.car = this;
		scriptWheelRL.car = this;
		scriptWheelRR.car = this;
		motorMass = 1f;
		motorDrag = 1f;
		steeringInput = 0f;
		motorInput =0f;
		motorTorque = 0f;
		motorAccel = 0f;
		motorSpeed = 0f;
		steeringAngle = 0f;
		timeBrakeLock = 0.3f;
		forwardSpeed = 0f;
		colliding = false;
		brakeLock = false;
		dead = false;
	}
	
	/// <summary>
	/// Seconds spent slow while stuck. The tilt check in FixedUpdate and the low-speed check in
	/// updateAI share it, and both reset the car after 2.5 seconds.
	/// </summary>
	protected float timeSpentInBug;
	
	
	// Use this for initialization
	public void Start () {	
		// Keeps the inspector limits as base values, because FixedUpdate overwrites the public
		// limits every step with these bases times the nitro boost.
		_maxMotorSpeed=maxMotorSpeed;
		_maxTorque=maxTorque;
		_maxAcceleration=maxAcceleration;
		_highSpeed=highSpeed;
		_maxSteeringAngle=maxSteeringAngle;
		
		transformC=transform;
		rigidbody.centerOfMass = centerOfMass;
		
		if(frontWheelDrive){
			scriptWheelFL.driven = scriptWheelFR.driven = true;
		}
		
		if(rearWheelDrive){
			scriptWheelRL.driven = scriptWheelRR.driven = true;
		}
		
		wheels = new MWheel[4];
		wheels[0] = scriptWheelFL;
		wheels[1] = scriptWheelFR;
		wheels[2] = scriptWheelRL;
		wheels[3] = scriptWheelRR;
		
		allColliders=this.GetComponentsInChildren(typeof(Collider));
		
		dead = false;
		
		meshObj=transform.FindChild("CarGraphics");
		// Reading MeshFilter.mesh gives this renderer its own mesh instance, so deformation and
		// alpha changes touch this car only.
		mesh=meshObj.GetComponent<MeshFilter>().mesh;
		
		originalMesh = Instantiate(mesh) as Mesh;

		engineSound=transform.GetComponent<AudioSource>();
		
		_playerData=transform.GetComponent<PlayerData>();
		
		// Smoke and sparks come from single scene objects found by name. Each car moves the shared
		// emitter to its own contact point before emitting.
		tireSmokeObj=GameObject.Find("tireSmoke").transform;
		sparkiz=GameObject.Find("collisionSparks");
		
		_carSnds=transform.FindChild("CarSounds").GetComponent<CarCrashSnd>();
		_nitroFlame1=transform.FindChild("NitroFlameL");
		_nitroFlame2=transform.FindChild("NitroFlameR");
	}
	
	/// <summary>
	/// Writes one alpha into every vertex color, replacing the per-vertex fading that applyDamage
	/// has built up.
	/// </summary>
	private void  ChangeAlpha() {
 		if(mesh)
		{
			Color[] colors = mesh.colors;
			Debug.Log("Colors.Length="+colors.Length);
			
			for(int i=0; i<colors.Length; i++) colors[i].a=currentColorAlpha;
			
			mesh.colors=colors;
		}
	}
	
	/// <summary>
	/// Input ramp rate per second. A swing from 0 to 1 takes about a third of a second, and braking
	/// ramps ten times faster.
	/// </summary>
	const float INPUT_DELTA=3f;
	
	// Update is called once per frame
	public void Update () {
		if(currentColorAlpha!=colorAlpha)
		{
			currentColorAlpha=colorAlpha;
			ChangeAlpha();
		}
		
		// Outside a race no input is read, and FixedUpdate keeps using the last values.
		if (Globals.raceIsOn) 
		{
			if(is_player)
			{
				// ResetKey is a latched flag, so it is cleared here to give one reset per press.
				if (Input.GetKeyDown(KeyCode.R) || UniversalInput.ResetKey)
				{
					UniversalInput.ResetKey=false;
					resetOnTrack();
				}
				
				if (Application.platform==RuntimePlatform.Android || Application.platform==RuntimePlatform.IPhonePlayer)
				{
					
					// Holding a direction moves steeringInput toward -1 or 1, and holding both
					// cancels out. On release it returns toward zero and is clamped so it stops at
					// zero. At 60 fps each frame changes it by 0.05.
					if (UniversalInput.LeftKey || UniversalInput.RightKey)
					{
						if (UniversalInput.LeftKey) steeringInput-=Time.deltaTime*INPUT_DELTA;
						if (UniversalInput.RightKey) steeringInput+=Time.deltaTime*INPUT_DELTA;
					
						steeringInput=Mathf.Clamp(steeringInput,-1,1);
					} else {
						if (steeringInput>0)
						{
							steeringInput-=Time.deltaTime*INPUT_DELTA;
							steeringInput=Mathf.Clamp(steeringInput,0,1);
						}
						if (steeringInput<0)
						{
							steeringInput+=Time.deltaTime*INPUT_DELTA;
							steeringInput=Mathf.Clamp(steeringInput,-1,0);
						}
					}
					
					if (UniversalInput.UpKey || UniversalInput.DownKey)
					{
						// Down lowers motorInput ten times faster than Up raises it. It also
						// bleeds speed directly by lerping velocity toward 99.25 percent of
						// itself, with a factor of deltaTime times speed that caps at 1. So at
						// speed 60 and 60 fps the car loses the full 0.75 percent each frame.
						if (UniversalInput.DownKey)
						{
							motorInput-=Time.deltaTime*INPUT_DELTA*BRAKE_MULTIPLIER;
							rigidbody.velocity=Vector3.Lerp(rigidbody.velocity,rigidbody.velocity*0.9925f,Time.deltaTime*rigidbody.velocity.magnitude);
						}
						if (UniversalInput.UpKey) motorInput+=Time.deltaTime*INPUT_DELTA;
					
						motorInput=Mathf.Clamp(motorInput,-1,1);
					} else {
						if (motorInput>0)
						{
							motorInput-=Time.deltaTime*INPUT_DELTA;
							motorInput=Mathf.Clamp(motorInput,0,1);
						}
						if (motorInput<0)
						{
							motorInput+=Time.deltaTime*INPUT_DELTA;
							motorInput=Mathf.Clamp(motorInput,-1,0);
						}
					}
					
					// While nitro remains and the key is held, throttle is forced to full and the
					// boost factors scale the limits in FixedUpdate. Nitro drains 10 units per
					// second, so a full tank of 100 lasts ten seconds. _nitroUsing reaches 1 after
					// 0.2 seconds and sets the flame size.
					if (nitro>0 && UniversalInput.NitroKey) 
					{					
						motorInput =1;
						_nitroBoost=1.5f;
						_nitroBoostAcc=3;
						
						nitro -= Time.deltaTime*10;
						if (nitro<0) nitro=0;
						
						_nitroUsing+=Time.deltaTime*5;
						if (_nitroUsing>1) _nitroUsing=1;
					} else {
						_nitroBoost=1;
						_nitroBoostAcc=1;
						
						_nitroUsing=0;
					}
					
					// Plays the empty sound on every frame the nitro key is held with no nitro
					// left.
					if (UniversalInput.NitroKey && nitro<=0) _carSnds.playNitroEmpty();
				} else {
					// Same ramping as the touch branch, read from the arrow keys and Left Control.
					if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow))
					{
						if (Input.GetKey(KeyCode.LeftArrow)) steeringInput-=Time.deltaTime*INPUT_DELTA;
						if (Input.GetKey(KeyCode.RightArrow)) steeringInput+=Time.deltaTime*INPUT_DELTA;
					
						steeringInput=Mathf.Clamp(steeringInput,-1,1);
					} else {
						if (steeringInput>0)
						{
							steeringInput-=Time.deltaTime*INPUT_DELTA;
							steeringInput=Mathf.Clamp(steeringInput,0,1);
						}
						if (steeringInput<0)
						{
							steeringInput+=Time.deltaTime*INPUT_DELTA;
							steeringInput=Mathf.Clamp(steeringInput,-1,0);
						}
					}
					
					if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow))
					{
						if (Input.GetKey(KeyCode.DownArrow))
						{
							motorInput-=Time.deltaTime*INPUT_DELTA*BRAKE_MULTIPLIER;
							rigidbody.velocity=Vector3.Lerp(rigidbody.velocity,rigidbody.velocity*0.9925f,Time.deltaTime*rigidbody.velocity.magnitude);
						}
						if (Input.GetKey(KeyCode.UpArrow)) motorInput+=Time.deltaTime*INPUT_DELTA;
					
						motorInput=Mathf.Clamp(motorInput,-1,1);
					} else {
						if (motorInput>0)
						{
							motorInput-=Time.deltaTime*INPUT_DELTA;
							motorInput=Mathf.Clamp(motorInput,0,1);
						}
						if (motorInput<0)
						{
							motorInput+=Time.deltaTime*INPUT_DELTA;
							motorInput=Mathf.Clamp(motorInput,-1,0);
						}
					}
					
					if (nitro>0 && Input.GetKey(KeyCode.LeftControl) ) 
					{					
						motorInput =1;
						_nitroBoost=1.5f;
						_nitroBoostAcc=3;
						
						nitro -= Time.deltaTime*10;
						if (nitro<0) nitro=0;
						
						_nitroUsing+=Time.deltaTime*5;
						if (_nitroUsing>1) _nitroUsing=1;
					} else {
						_nitroBoost=1;
						_nitroBoostAcc=1;
						
						_nitroUsing=0;
					}
				
					if (Input.GetKeyDown(KeyCode.LeftControl) && nitro<=0) _carSnds.playNitroEmpty();
				}
			} else { // if player
				// UPDATE OPPONENT AI STUFF HERE
				updateAI();
			}
			
			// Runs for the player and opponents alike. When _nitroUsing is zero the flames scale
			// to nothing.
			UpdateNitroFlames();
		}
	}
	
	public void FixedUpdate()
	{
		colliding = false;
		// A car that is almost still with no throttle gets drag 20, which holds it in place. Any
		// input or motion sets drag back to zero.
		if ( motorInput==0 && Mathf.Abs(forwardSpeed)<1 && rigidbody.velocity.magnitude<0.3f) 
		{
			rigidbody.drag=20f;
		} else {
			rigidbody.drag=0;
		}
		
		// Negative input lights the reverse lamps when already rolling backward and the stop lamps
		// otherwise. The null checks cover cars whose SetColor has not run.
		if (motorInput < 0) 
		{
			if(forwardSpeed<0) 
			{
				if(_lightRevL) _lightRevL.ForceLightOn();
				if(_lightRevR) _lightRevR.ForceLightOn();
			} else {
				if(_lightStopL) _lightStopL.ForceLightOn();
				if(_lightStopR) _lightStopR.ForceLightOn();
			}
		}
		
		// A wrecked car ignores its driver. Above 5 units of forward speed it gets full input
		// against its direction of travel, otherwise none, so it brakes to a halt. This uses
		// forwardSpeed from the previous step, because it is refreshed just below.
		if (dead)
		{
			if (Mathf.Abs(forwardSpeed)>5)
			{
				motorInput=Mathf.Sign(forwardSpeed)*-1;
			} else {
				motorInput=0;
			}
		}
		
		forwardSpeed=transformC.InverseTransformDirection(rigidbody.velocity).z;
		
		// After finishing, the boost is reset to 1 before it is applied below, so the car runs on
		// its base limits.
		if (_playerData.playerFinished)
		{
			_nitroBoostAcc=_nitroBoost=1;
			_nitroUsing=0;
		}
		
		// With nitro the boost is 1.5. A base maxMotorSpeed of 100 becomes 150, while the steering
		// limit shrinks to two thirds.
		maxMotorSpeed=_maxMotorSpeed*_nitroBoost;
		maxTorque=_maxTorque*_nitroBoost;
		maxAcceleration=_maxAcceleration*_nitroBoost;
		highSpeed=_highSpeed*_nitroBoost;
		maxSteeringAngle=_maxSteeringAngle/_nitroBoost;
		
		if(motorInput < 0 && brakeLock ){
			motorInput = 0;
		}
		
		// The wheel's look vector has a side part of steeringInput*steeringAngle/90 and a forward
		// part of one minus its absolute value. It uses the steeringAngle from the previous step.
		// Input 1 with angle 30 gives (0.333, 0, 0.667), about 26.6 degrees.
		float hackSteer = 1 + (-1 * Mathf.Abs(steeringInput * (steeringAngle / 90)));
		Quaternion quaternion;
		if(frontWheelSteering){
			quaternion = Quaternion.LookRotation(new Vector3(steeringInput * (steeringAngle / 90), 0, hackSteer));
			wheelFL.localRotation = wheelFR.localRotation = quaternion;
		}
		
		if(rearWheelSteering){
			// Rear wheels turn opposite to the input, which tightens the turn.
			quaternion = Quaternion.LookRotation(new Vector3(steeringInput * -1 * (steeringAngle / 90), 0, hackSteer));
			wheelRL.localRotation = wheelRR.localRotation = quaternion;
		}


		if(frontWheelDrive || rearWheelDrive){
			// Torque falls linearly from maxTorque/30 at rest to minTorque/30 at full motor speed
			// and scales with the size of the input. The floor of 1 keeps it from zero where it is
			// divided by below and in AddForceOnMotor.
			motorTorque = Mathf.Lerp(maxTorque/30, minTorque/30,motorSpeed / maxMotorSpeed) * Mathf.Abs(motorInput);
			if(motorTorque < 1) motorTorque = 1;

			// Acceleration fades to zero at maxMotorSpeed. Reverse input while the motor turns
			// forward gets 1.9 times more, so it acts as a brake.
			motorAccel = Mathf.Lerp(maxAcceleration,0, motorSpeed / maxMotorSpeed);
			if(motorSpeed > 0 && motorInput < 0)
				motorAccel *= 1.9f;
				
			// The steering range narrows from maxSteeringAngle at rest to minSteeringAngle at
			// highSpeed, and Lerp clamps it beyond that.
			steeringAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, rigidbody.velocity.magnitude / highSpeed);
			
			motorSpeed += motorInput * motorAccel / motorMass * Time.fixedDeltaTime;
			
			// With maxMotorSpeed at 90, motorSpeed stays between -30 and 90.
			motorSpeed = Mathf.Clamp(motorSpeed, maxMotorSpeed * -1/3, maxMotorSpeed);

			// The wheels receive the speed before motor drag is applied, so drag shows up one step
			// later.
			if(frontWheelDrive) scriptWheelFL.speed = scriptWheelFR.speed = motorSpeed;
			if(rearWheelDrive) scriptWheelRL.speed = scriptWheelRR.speed = motorSpeed;
			
			// Drag is divided by torque, so low throttle (torque at its floor of 1) slows the
			// motor fastest. For example, speed 50, drag 1 and step 0.02 lose 1 per step.
			motorSpeed += motorSpeed * -1 * motorDrag / motorTorque * Time.fixedDeltaTime;
		}
		
		// Each wheel applies its own forces now that motor speed and steering are set. The rear
		// wheels run first.
		scriptWheelRL.CarUpdate();
		scriptWheelRR.CarUpdate();
		scriptWheelFL.CarUpdate();
		scriptWheelFR.CarUpdate();
		
		vel = rigidbody.velocity;
		LocalRotsTest=transform.localEulerAngles;
		
		if (Globals.soundEnabled)
		{
			// Below 2 units the idle clip loops, and a playing start clip is left alone. Above
			// that, speed rising since the last step plays a one-shot acceleration clip picked by
			// speed band. The first drop switches to the looping deceleration clip. The
			// accelerating flag stops the same clip from restarting every step.
			float absSpeed=Mathf.Abs(forwardSpeed);
			
			if (Globals.paused()) engineSound.Pause();
			else if (!Globals.introCameraView)
			{
				if (absSpeed<2)
				{
					if ((engineSound.clip!=engineIdle && engineSound.clip!=engineStart) || !engineSound.isPlaying)
					{
						engineSound.loop=true;
						engineSound.clip=engineIdle;
						engineSound.Play();
					}
				}  else {
					if (lastSpd<absSpeed)
					{
						if (!accelerating || !engineSound.isPlaying)
						{
							accelerating=true;
							if (absSpeed<20) engineSound.clip=engineAccSp1;
							else if (absSpeed<45) engineSound.clip=engineAccSp2; 
							else engineSound.clip=engineAccSp3;
						
							engineSound.loop=false;
							engineSound.Play();
						}
					} else {
						if (accelerating)
						{
								accelerating=false;
								engineSound.loop=true;
								engineSound.clip=engineDeAcc;
								engineSound.Play();
						}
					}
				}
			}
			// Stored even while paused, so the next comparison uses this step's speed.
			lastSpd=absSpeed;
		}
		
		if(!dead)
		{
			// Euler angles run 0..360, so roll between 20 and 340 or pitch between 10 and 350
			// means tipped. A car that is slow and tipped for more than 2.5 seconds is reset. The
			// timer is not cleared while the car is slow but upright, so time adds up across
			// separate tilts.
			if (forwardSpeed<2.5f)
			{
				if(transform.localEulerAngles.z>20 && transform.localEulerAngles.z<340 ||
					transform.localEulerAngles.x>10 && transform.localEulerAngles.x<350)
				{
					timeSpentInBug+=Time.deltaTime;
					
					if (timeSpentInBug>2.5f)
					{
						resetOnTrack();
						timeSpentInBug=0;
					}	
				}
			} else {
				timeSpentInBug=0;
			}
		}
		
		// Falling below -0.5 on y resets the car at once, dead or not.
		if (transform.position.y<-0.5f) {
			resetOnTrack();
		}
	}
	
	/// <summary>
	/// Changes motor speed by force divided by the last computed torque, so the same force has more
	/// effect at low torque.
	/// </summary>
	public void AddForceOnMotor(float force)
	{
		motorSpeed+=force/motorTorque;
	}
	
	protected float lastSpd;
	protected bool accelerating;
	
	public AudioClip engineIdle;
	
	public AudioClip engineAccSp1;
	public AudioClip engineAccSp2;
	public AudioClip engineAccSp3;
	public AudioClip engineDeAcc;
	
	public AudioClip engineStart;
	
	public bool playSnd=false;
	
	protected AudioSource engineSound;
	
	/// <summary>
	/// Runs from 0 to 100. Reaching 100 in applyDamage marks the car dead.
	/// </summary>
	public float _damage=0;
	
	/// <summary>
	/// Capped at 100 by addNitro and drained while nitro input is held.
	/// </summary>
	public float nitro=0;
	protected float _nitroBoost=1;
	protected float _nitroBoostAcc=1;
	
	protected float _maxMotorSpeed;
	protected float _maxTorque;
	protected float _maxAcceleration;
	protected float _highSpeed;
	protected float _maxSteeringAngle;
	
	protected CarCrashSnd _carSnds;
	
	public bool brakeLocktest;
	
	public Vector3 startPosition;
	public Vector3 endPosition;
	
	public Transform tireSmokeObj;
	
	public GameObject sparkiz;
	
	/// <summary>
	/// The crash sound plays for every collision and is scaled by the total impulse. Damage is
	/// skipped once this car's player has finished.
	/// </summary>
	private void OnCollisionEnter(Collision collision){
	
		if(Globals.soundEnabled)
		{
			float maxImpact=collision.impactForceSum.magnitude;
	
			_carSnds.playCrashSnd(maxImpact);	
		}
	
		if (!(_playerData.playerFinished))
		{	
			applyDamage(collision);
		}
	}

	private void OnCollisionStay(Collision collision) {
		colliding = true;
		frictionDamage(collision);		
	}
		
	public bool isColliding() {
		return colliding;
	}
	
	public bool isGrounded()
	{
		// True only when all four wheels report ground.
		return scriptWheelFL.isGrounded() && scriptWheelRL.isGrounded() && scriptWheelFR.isGrounded() && scriptWheelRR.isGrounded();
	}
	
	/// <summary>
	/// Replaces material slots 0 and 2, so the body needs at least three materials. lightsPres
	/// picks the child LightsCar(lightsPres+1) and also indexes the five flame positions, so it
	/// must be 0 to 4. The lamp handles stored here are what FixedUpdate forces on.
	/// </summary>
	public void SetColor(Material c, Material d, int lightsPres)
	{
		Material[] materials=transform.FindChild("CarGraphics").renderer.materials;
		
		materials[0]=c;
		materials[2]=d;
		
		
		transform.FindChild("CarGraphics").renderer.materials=materials;
		
		
		Transform lights=transform.FindChild("Lights").FindChild("LightsCar"+(lightsPres+1).ToString());
		lights.gameObject.SetActive(true);
		
		Transform l;
		
		l=lights.FindChild("StopLightL");
		l.gameObject.SetActive(true);
		_lightStopL=l.GetComponent<LensFlareLight>();
		_lightStopL.autoOff=true;
		
		l=lights.FindChild("StopLightR");
		l.gameObject.SetActive(true);
		_lightStopR=l.GetComponent<LensFlareLight>();
		_lightStopR.autoOff=true;
		
		l=lights.FindChild("ReverseLightL");
		l.gameObject.SetActive(true);
		_lightRevL=l.GetComponent<LensFlareLight>();
		_lightRevL.autoOff=true;
		
		l=lights.FindChild("ReverseLightR");
		l.gameObject.SetActive(true);
		_lightRevR=l.GetComponent<LensFlareLight>();
		_lightRevR.autoOff=true;
		
		Vector3[] flamePositions= new Vector3[5];
		
		flamePositions[0]=new Vector3(1.386964f, 0.5322677f, -4.862955f);
		flamePositions[1]=new Vector3(0.2628168f, 0.503769f, -5.043612f);
		flamePositions[2]=new Vector3(1.270509f, 0.5366127f, -4.886833f);
		flamePositions[3]=new Vector3(0.7061164f, 0.9511984f, -5.099311f);
		flamePositions[4]=new Vector3(0.7f, 0.95f, -5.1f);
		
		transform.FindChild("NitroFlameL").localPosition=flamePositions[lightsPres];
		// The right flame takes the same position mirrored in x.
		flamePositions[lightsPres].x*=-1;
		transform.FindChild("NitroFlameR").localPosition=flamePositions[lightsPres];
	}

	/// <summary>
	/// Uses the first contact only. The alignment factor comes from the full impulse, before its
	/// vertical part is zeroed. forceColl is the squared horizontal impulse times that factor over
	/// 7100, so a horizontal impulse of 100 straight along the normal gives about 1.41. Damage then
	/// grows by 25 per unit of forceColl, about 35 in that case. The hit that reaches 100 clamps
	/// it, marks the car dead and shows either the wreck message or an opponent notice.
	/// </summary>
	void applyDamage(Collision collision)
	{	
		if(mesh){
			Vector3[] vertices = mesh.vertices;
			Color[] localColors=mesh.colors;
			
			if(sparkiz)
			{
				sparkiz.transform.position=collision.contacts[0].point;
				sparkiz.particleSystem.Emit(1);
			}
			
			Vector3 hitPoint=meshObj.InverseTransformPoint(collision.contacts[0].point);
			
			Vector3 coll=collision.impactForceSum;
			
			float dotColl=Mathf.Abs(Vector3.Dot(coll.normalized,collision.contacts[0].normal));
			
			coll.y=0;
			
			float forceColl=coll.sqrMagnitude*dotColl/7100f;
			
			for (int i=0;i<vertices.Length;i++)
			{
				float collDistance=Vector3.Distance (hitPoint,vertices[i]);
				
				// Within 4 units of the hit in mesh space, alpha drops by (1-d/4) times four times
				// forceColl.
				if (collDistance<=4)
				{
					float dFactor=(1-collDistance/4);
					
					float mForce=dFactor*(forceColl*4);
									
					localColors[i].a-=mForce;
				}
				
				// Within 2.5 units, vertices move along the contact normal. The falloff f=1-d/2.5
				// is softened to (f*f+f)/2, x is halved, y is cut to a fifth and z is dropped. At
				// d=1.25, f is 0.5 and becomes 0.375, giving a shift of 0.375*3*forceColl.
				if (collDistance<=2.5f)
				{
					float dFactor=(1-collDistance/2.5f);
					
					dFactor=(dFactor*dFactor+dFactor)/2f;
									
					float mForce=dFactor*(forceColl*3);
					
					Vector3 deltaPos=meshObj.InverseTransformDirection(collision.contacts[0].normal)*mForce;
					deltaPos.x*=0.5f;
					deltaPos.y*=0.2f;
					deltaPos.z=0;
					
					vertices[i] += deltaPos;
				}
			}
		
			mesh.vertices =vertices;
			mesh.colors = localColors;
			mesh.RecalculateBounds();

			if (_damage<100)
			{
				_damage+=forceColl*25;
				if (_damage>=100)
				{
					_damage=100f;
					dead=true;
					
					if (is_player)
					{
						Globals.playerFinished=true;
						GameObject.Find("_InGameGUI/Camera/Anchor/InGame").transform.localPosition=new Vector3(0,0,-1f);
						Globals.displayBadNewsMessage("You are","WRECKED!",true);
					}else{
						GameObject.Find("_InGameGUI").GetComponent<inGameGui>().DisplayNotification("Opponent wrecked!",Color.red,true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Here the affected radius grows with the impact. forceColl is the horizontal impulse over 5,
	/// square-rooted when it is at least 1, so an impulse of 20 gives a radius of 2. Vertices
	/// inside that radius fade by falloff/4 with a floor of zero, and damage grows by 0.025 times
	/// each vertex's falloff.
	/// </summary>
	void applyDamageOld(Collision collision)
	{
		
		if(mesh){
			
			Vector3[] vertices = mesh.vertices;
			Color[] localColors=mesh.colors;
			
			for (int i=0;i<1;i++)
			{
				if(sparkiz)
				{
					sparkiz.transform.position=collision.contacts[i].point;
					sparkiz.particleSystem.Emit(1);
				}
				
				Vector3 hitPoint=meshObj.InverseTransformPoint(collision.contacts[i].point);
				
				Vector3 coll=collision.impactForceSum;
				coll.y=0;
				
				float forceColl=coll.magnitude/5f;
				if (forceColl>=1) forceColl=Mathf.Sqrt(forceColl);
				
				for (int j=0;j<vertices.Length;j++)
				{
					float collDistance=Vector3.Distance (hitPoint,vertices[j]);
					if (collDistance<=forceColl)
					{
						float dFactor=(1-(collDistance/(forceColl)));
											
						localColors[j].a-=dFactor/4;
						
						if (localColors[j].a<0) localColors[j].a=0;
						
						Vector3 deltaPos=meshObj.InverseTransformDirection(collision.contacts[i].normal)*dFactor*0.1f;
						deltaPos.x*=0.5f;
						deltaPos.y*=0.25f;
						deltaPos.z*=0;
						
						if (_damage<100)
						{
							_damage+=dFactor*0.025f;
							if (_damage>=100)
							{
								dead=true;
								if (is_player)
								{
									Globals.playerFinished=true;
									GameObject.Find("_InGameGUI/Camera/Anchor/InGame").transform.localPosition=new Vector3(0,0,-1f);
									Globals.displayBadNewsMessage("You are","WRECKED!",true);
								}else{
									GameObject.Find("_InGameGUI").GetComponent<inGameGui>().DisplayNotification("Opponent wrecked!",Color.red,true);
								}
							}							
						}
						
						// The shift scales with the vertex's remaining alpha plus 0.1, so heavily
						// faded parts move less.
						vertices[j] += deltaPos*4*(localColors[j].a+0.1f);
					}
				}
				
				mesh.vertices =vertices;
				mesh.colors = localColors;
				mesh.RecalculateBounds();
			
			}
		}
	}

	/// <summary>
	/// Moves the shared smoke emitter to pos and emits am particles. The tire sound plays even when
	/// there is no smoke object.
	/// </summary>
	public void shootSmoke(Vector3 pos, int am=1)
	{
		if(tireSmokeObj)
		{
			tireSmokeObj.position=pos;
			tireSmokeObj.GetComponent<ParticleSystem>().Emit(am);
		}
		
		_carSnds.playTireSnd();
	}
	
	/// <summary>
	/// Plays the start clip once, or stops it at once when sound is off. engineSound must already
	/// be fetched by Start.
	/// </summary>
	public void startEngine()
	{
		engineSound.loop=false;
		engineSound.clip=engineStart;
		engineSound.Play();
		
		if (!Globals.soundEnabled) engineSound.Stop();
	}
	
	/// <summary>
	/// Lowers damage by prec*100 and restores the mesh by the fraction of damage removed. From
	/// damage 50 with prec 0.2, damage becomes 30 and the fraction is 0.4. Vertices then move 40
	/// percent back to the original, and alpha moves 40 percent toward 1. From damage 15, damage
	/// floors at 0 and the fraction is 1. Vertex RGB is reset to white. Old damage must be above
	/// zero because it is a divisor.
	/// </summary>
	private void repairDamage(float prec=0.2f)
	{
		float oldDamage=_damage;
		
		_damage-=prec*100f;
		
		if (_damage<0) 
		{
			_damage=0f;
			prec=1f;
		}
		
		float newPerc=(oldDamage-_damage)/oldDamage;
		
		Vector3[] damVertices = mesh.vertices;
		Vector3[] origVertices = originalMesh.vertices;
		Vector3[] newVertices=new Vector3[damVertices.Length];
					
		Color[] localColors=mesh.colors;
		Color[] newColors=new Color[mesh.colors.Length];
		
		for(int jj=0; jj<newVertices.Length; jj++)
		{
			newVertices[jj]=Vector3.Lerp(damVertices[jj],origVertices[jj],newPerc);
			newColors[jj]=new Color(1,1,1,Mathf.Lerp(localColors[jj].a,1,newPerc));
		}
		
		mesh.colors =newColors;
		mesh.vertices =newVertices;
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Changes no damage and only emits sparks. Against a rigidbody the measure is the dot of both
	/// velocities over 100, otherwise this car's own speed. Above 15 it emits one spark per 4 units
	/// of speed, at most 3.
	/// </summary>
	void frictionDamage(Collision collision)
	{
		float coll=0;
		if (collision.rigidbody)
		{
			coll=Vector3.Dot(collision.rigidbody.velocity,rigidbody.velocity);
			coll/=100;
		} else {
			coll=rigidbody.velocity.magnitude;
		}
		
		
		if (coll>15f)
		{
			for(int i=0;i<1;i++)
			{
				if(sparkiz)
				{
					sparkiz.transform.position=collision.contacts[i].point;
					int emits=Mathf.FloorToInt(rigidbody.velocity.magnitude/4);
					if (emits>3) emits=3;
					if (emits>0) sparkiz.particleSystem.Emit(emits);
				}
			}
		}
	}
	
	public void addNitro(float a)
	{
		nitro+=a;
		if (nitro>100) nitro=100;
	}
	
	/// <summary>
	/// Puts the car at the previous waypoint at height 0.3, turns it toward the current waypoint by
	/// the x and z offsets, then moves it along that heading by twice stagaznam.z. Velocity is not
	/// changed.
	/// </summary>
	public void resetOnTrack()
	{
		Vector3 lastWp=_playerData.getPrevWP().position;
		
		transform.position=new Vector3(lastWp.x,0.3f,lastWp.z);
		
		float angle=MathExt.Atan2Deg( (_playerData.CurrentWaypoint.position.x-lastWp.x),(_playerData.CurrentWaypoint.position.z-lastWp.z) );
		transform.eulerAngles= new Vector3(0, angle, 0) ;
		
		Vector3 newCarPos=transform.TransformPoint(0,0,_playerData.stagaznam.z*2);
		
		transform.position=newCarPos;
	}
	
	/// <summary>
	/// Only the current waypoint advances progress, so waypoints crossed out of order do nothing.
	/// </summary>
	public void OnTriggerEnter(Collider collider){
		if ((collider.GetComponent<Waypoint>()) && collider.transform==_playerData.CurrentWaypoint)
		{
			_playerData.nextWaypoint();
		}
		
			if (collider.GetComponent<Powerups>())
			{
				Powerups p=collider.GetComponent<Powerups>();
				
				// A repair pickup is used only at 1 or more damage and a nitro pickup only at 99
				// nitro or less. Otherwise the pickup stays in place, and only the player gets
				// notices and sounds.
				if (p.pupType==Powerups.powerupType.Repair)
				{
					if (_damage>=1)
					{
						repairDamage();
					
						if (is_player && Globals._inGameGui)
						{
							Globals._inGameGui.DisplayNotification("Damage Repair +20%",Color.green,false);
							Globals._inGameGui.playSFX(inGameGui.sfxEnum.repair);
						}
						p.PickUp();
					}
				}else{
					if (nitro<=99)
					{
						addNitro(25);
					
						if (is_player && Globals._inGameGui)
						{
							Globals._inGameGui.DisplayNotification("Nitro +25%",new Color(1,0.25f,0f),false);
							Globals._inGameGui.playSFX(inGameGui.sfxEnum.nitro);
						}
						p.PickUp();
					}
				}
			}
	}
	
	public float AI_reflex=0.5f;

	protected float _nitroUsing;
	protected PlayerData _playerData;
	
	private void updateAI()
	{
		if (_playerData)
		{
			Vector3 wpLocal=new Vector3();
		
			// The AI starts every frame at full throttle and steers toward the current waypoint,
			// flattened to the car's height.
			float wpDist=Vector3.Distance(_playerData.CurrentWaypoint.position,transform.position);
		
			motorInput =1;
		
			WP_dist=wpDist;
			
			float mul=5+ (forwardSpeed*0.5f+AI_reflex);
			if (mul>60) mul=60;
			
			wpLocal=transform.InverseTransformPoint(new Vector3(_playerData.CurrentWaypoint.position.x,transform.position.y,_playerData.CurrentWaypoint.position.z));
		
			// Near a sharp turn (within 40 units and nextDIR beyond 70) the car reacts when faster
			// than 50*wpDist/35, which is 40 at 28 units. Above 25 the throttle drops by 50 per
			// second, below it rises. Within 20 units the car already aims at the following
			// waypoint.
			if (wpDist<40 && Mathf.Abs(_playerData.nextDIR)>70){
				
				if (forwardSpeed>50* ( (wpDist/35) )) {
					if (forwardSpeed>25)
						motorInput-=Time.deltaTime*50;
					else
						motorInput+=Time.deltaTime*50;
				}
				
				if (wpDist<20){
					wpLocal=transform.InverseTransformPoint(new Vector3(_playerData.NextWaypoint.position.x,transform.position.y,_playerData.NextWaypoint.position.z));
				}
			}
		
			motorInput=Mathf.Clamp(motorInput,-1,1);
			
			// Steering is the sideways share of the direction to the target, so 45 degrees to the
			// right gives about 0.71. A target more than 7 units to the side adds
			// forwardSpeed*deltaTime in that direction.
			steeringInput=wpLocal.x/wpLocal.magnitude;
			
			if (Mathf.Abs(wpLocal.x)>7)
			{
				steeringInput+=wpLocal.x/Mathf.Abs(wpLocal.x)*Time.deltaTime*forwardSpeed;
	
			}		
			
			d1=0; d2=0;
			
			float speed=forwardSpeed;
			if (speed<0) speed=0;
			
			RaycastHit hit = new RaycastHit();
			
			// Each ray starts 1 unit to the side, half a unit up and 2 units ahead. It reaches 4
			// plus half the speed and hits layer 10 only.
			if (Physics.Raycast(transform.position-transform.right*1 + transform.up*0.5f + transform.forward*2 , transform.forward, out hit, 4+speed/2, 1<<10))
			{
				d2=Vector3.Distance(transform.position-transform.right*1 + transform.up*0.5f + transform.forward*2, hit.point);
			}
			
			RaycastHit hit2 = new RaycastHit();
			
			if (Physics.Raycast(transform.position+transform.right*1 + transform.up*0.5f + transform.forward*2, transform.forward, out hit2, 4+speed/2, 1<<10))
			{
				d1=Vector3.Distance(transform.position+transform.right*1 + transform.up*0.5f + transform.forward*2, hit2.point);
			}
						
			// When a ray hits, the car brakes if faster than 10, or if nearly stopped with both
			// distances under 10. A ray that misses counts as 0.
			if (d1>0 || d2>0)
			{
				if (forwardSpeed>10) motorInput=-1;
				else if (forwardSpeed<1 && d1<10 && d2<10) motorInput=-1;
			}
			
			// Reversing flips the steering so the car still turns toward the target.
			if (forwardSpeed<0)
			{
				steeringInput*=-1;	
			}
			
			steeringInput=Mathf.Clamp(steeringInput,-1,1);
			
			// Opponents also reset after 2.5 seconds below speed 2.5, upright or not, using the
			// timer shared with FixedUpdate.
			if(!dead)
			{
				if (forwardSpeed<2.5f)
				{
					timeSpentInBug+=Time.deltaTime;
					
					if (timeSpentInBug>2.5f)
					{
						resetOnTrack();
						timeSpentInBug=0;
					}	
				}else{
					timeSpentInBug=0;
				}
			}
		}
	}

	
	/// <summary>
	/// Draws in red, in the editor, the AI rays that hit in the last update.
	/// </summary>
	public void OnDrawGizmos()
	{
		Gizmos.color=Color.red;
		if (d1>0)
			Gizmos.DrawLine (transform.position+transform.right*1 + transform.up*0.5f + transform.forward*2,transform.position+transform.right*1 + transform.up*0.5f + transform.forward*(2+d1));
		
		if (d2>0)
			Gizmos.DrawLine (transform.position-transform.right*1 + transform.up*0.5f + transform.forward*2,transform.position-transform.right*1 + transform.up*0.5f + transform.forward*(2+d2));
	}
	
	private Transform _nitroFlame1;
	private Transform _nitroFlame2;
	
	/// <summary>
	/// Spins the two flames by a random angle in opposite directions every frame. Their size is
	/// _nitroUsing times a random flicker of 0.9 to 1.2.
	/// </summary>
	private void UpdateNitroFlames()
	{
		float rot=Random.Range(0,360);
		
		float sc1=Random.Range(0.9f,1.2f);
		
		float sc2=Random.Range(0.9f,1.2f);
		
		_nitroFlame1.Rotate(rot,0,0);
		_nitroFlame2.Rotate(-rot,0,0);
		
		_nitroFlame1.localScale=new Vector3(4,2,2)*_nitroUsing*sc1;
		_nitroFlame2.localScale=new Vector3(4,2,2)*_nitroUsing*sc2;
	}
}
