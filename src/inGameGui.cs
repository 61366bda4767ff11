/*
 * Drives the race HUD. Start registers this object in Globals, resolves UILabel components from
 * the assigned Transforms, finds RaceData by its tag and shows either the time-trial or the place
 * panel. Each Update tilts the HUD anchor with the first player's car, handles level-skip and
 * pause keys, eases Time.timeScale for pause and slow motion, then writes time, lap, nitro, damage
 * and position into the labels. startCountDown starts the race through the StartCounting
 * coroutine. Update relies on the fields Start fills, and it writes to every label except the
 * player-lap one without checking for null.
 */
using UnityEngine;
using System;

public class inGameGui : MonoBehaviour {
	public float deltaT;
	public bool Pause;
	protected RaceData _raceData;
	public gpsMinimap _gps;
	public spdMeter _spdMeter;
	
	//hud text objects
	private Transform menupause;
	protected UILabel _lblTime;
	protected UILabel _lblLapTime;
	protected UILabel _lblBest;
	protected UILabel _lblPos;
	protected UILabel _lblPosSuf;
	protected UILabel _lblPosTotal;
	protected UILabel _lblDamage;
	protected UILabel _lblPlayerLap;
	protected UILabel _lblPlayerTime;
	protected UILabel _lblNitro;
	
	public Transform gameGuiHolder;
	public Transform predRaceHolder;
	private TextMesh txtLap;
	private TextMesh txtLap_sh;
	private TextMesh txtPos;
	private TextMesh txtPos_sh;
	private TextMesh txtTmeLap;
	private TextMesh txtTmeLap_sh;
	private TextMesh txtTmeRace;
	private TextMesh txtTmeRace_sh;
	private float lastLocalDeltaT = 0;
	public float localDeltaT = 0;
	public float timeScl = 1;
	
	public Transform lblTime;
	public Transform lblLapTime;
	public Transform lblBest;
	public Transform lblPos;
	public Transform lblPosSuf;
	public Transform lblPosTotal;
	public Transform lblDamage;
	public Transform lblPlayerLap;
	public Transform lblPlayerTime;
	public Transform lblNitro;
	
	public AudioClip sndCountdown;
	public AudioClip sndNotification;
	public AudioClip sndWiner;
	public AudioClip sndLooser;
	public AudioClip sndPickupNitro;
	public AudioClip sndPickupRepair;
	
	public Transform nitroBar;
	
	public Transform _inGameMenu;
	public Transform _inGameGUI;
	public Transform _predraceScreen;
	
	private Transform _anchor;
	private AudioSource _audioSrc;
	
	public enum sfxEnum { notification, countdown, lostrace, repair, nitro };
	
	void Start () {
		Debug.Log("InGameGUI Start");
		Globals._inGameGui = this;
		_audioSrc = GetComponent<AudioSource>();

		// These lookups go by hierarchy path, so renaming or moving those objects breaks them.
		UILabel raceInfo = GameObject.Find("_InGameGUI/Camera/Anchor/PredRace/RaceInfo").GetComponent<UILabel>();
		raceInfo.text = Globals.raceInfo;
				
		
		// Seeds the real-time clock so the first localDeltaT in Update is measured from here, not
		// from application start.
		lastLocalDeltaT = Time.realtimeSinceStartup;

		if (lblTime) {
			_lblTime = lblTime.GetComponent<UILabel>();
		}
		if (_lblTime) {
			_lblTime.text = "--:--:--";
		}
		if (lblLapTime) {
			_lblLapTime = lblLapTime.GetComponent<UILabel>();
		}
		if (lblBest) {
			_lblBest = lblBest.GetComponent<UILabel>();
		}
		if (lblPos) {
			_lblPos = lblPos.GetComponent<UILabel>();
		}
		if (lblPosSuf) {
			_lblPosSuf = lblPosSuf.GetComponent<UILabel>();
		}
		if (lblPosTotal) {
			_lblPosTotal = lblPosTotal.GetComponent<UILabel>();
		}
		if (lblDamage) {
			_lblDamage = lblDamage.GetComponent<UILabel>();
		}
		if (lblPlayerLap) {
			_lblPlayerLap = lblPlayerLap.GetComponent<UILabel>();
		}
		if (lblPlayerTime) {
			_lblPlayerTime = lblPlayerTime.GetComponent<UILabel>();
		}
		if (lblNitro) {
			_lblNitro = lblNitro.GetComponent<UILabel>();
		}

		_raceData = GameObject.FindGameObjectWithTag("WaypointMaster").GetComponent<RaceData>();
				_anchor = transform.FindChild("Camera").FindChild("Anchor");
		// This line needs lblPlayerTime to be assigned.
		_lblPlayerTime.text = MathExt.formatTime(_raceData.raceTime);

		if(_raceData.raceType == RaceData.RaceType.TimeTrial) {
			GameObject.Find("_InGameGUI/Camera/Anchor/InGame/Place").SetActive(false);
			GameObject.Find("_InGameGUI/Camera/Anchor/InGame/Time").SetActive(true);
		}else{
			GameObject.Find("_InGameGUI/Camera/Anchor/InGame/Place").SetActive(true);
			GameObject.Find("_InGameGUI/Camera/Anchor/InGame/Time").SetActive(false);
		}
		
		// Starts the flash sprite fully opaque and fades it out over about one second of scaled
		// time.
		StartCoroutine(fadeOut(GameObject.Find("_InGameGUI/Camera/Anchor/PredRace/flash").GetComponent<UISprite>(), 1f));
		nitroLines = transform.FindChild("Camera/Anchor/NitroFx/lines");
		canUpdate = true;
	}
	
	System.Collections.IEnumerator fadeOut(UISprite spr, float t) {
		spr.transform.localPosition = Vector3.zero;
		Color c = spr.color;
		c.a = 1;
		
		// Alpha falls by Time.deltaTime each frame, so the fade stalls while timeScale is 0.
		while (c.a > 0) {
			yield return null;
			c.a -= Time.deltaTime;
			spr.color = c;
		}
	}
	
	Transform nitroLines;
	
	bool canUpdate = false;
	void Update() {
		if (!Globals.playerFinished) {
			float rotz = _raceData.players[0].transform.localEulerAngles.z;
			// Maps 0..360 to -180..180, for example 350 becomes -10.
			if (rotz > 180) {
				rotz -= 360;
			}
			
			// Halved, clamped to ±4, then scaled by speed/45; for example -10 at speed 90 gives
			// -5, then -4, then -8. Because the clamp comes first, speeds above 45 can tilt past 4
			// degrees.
			rotz *= 0.5f;
			rotz = Mathf.Clamp(rotz, -4f, 4f);
			rotz *= Mathf.Abs(_raceData.players[0].forwardSpeed / 45);
			_anchor.localEulerAngles = new Vector3(0,0,rotz);
		}else{
			_anchor.localEulerAngles = Vector3.zero;
		}
		
		
		
				
		// Uses real time because this method changes Time.timeScale, which would otherwise distort
		// its own easing.
		localDeltaT = Time.realtimeSinceStartup - lastLocalDeltaT;
		lastLocalDeltaT = Time.realtimeSinceStartup;
		
		if (Input.GetKeyDown (KeyCode.B)) {
			_raceData.players[0].is_player = !_raceData.players[0].is_player;
		}
		
		// Level index stays within 1..9. Each input flag is cleared once used, so a single press
		// changes only one level.
		if(Input.GetKeyDown(KeyCode.RightArrow) || UniversalInput.SkipKey) {
			if(Globals.level < 9) {
				UniversalInput.SkipKey = false;
				Globals.level++;	
				Globals.unpause(true);
				Application.LoadLevel("LoadingScreen");
			}
				
		}

		if(Input.GetKeyDown(KeyCode.LeftArrow) || UniversalInput.PrevKey) {
			if(Globals.level > 1) {
				UniversalInput.PrevKey = false;
				Globals.level--;
				Globals.unpause(true);
				Application.LoadLevel("LoadingScreen");
			}
		}
		
		// Pause toggles only while the race is running and the player has not finished.
		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown ("p") || UniversalInput.PauseKey) {
			if(Globals.raceIsOn && !Globals.playerFinished) {
				UniversalInput.PauseKey = false;
				if (Globals.paused ()) {
					Globals.unpause(false);
				} else {
					Globals.pause ();
				}
			}
		}
		
		if (Globals.paused ()) {
			if(timeScl > 0){
				timeScl -= localDeltaT * 5;
			}else{
				timeScl = 0;
			}
			Vector3 lp = _inGameMenu.localPosition;
			// Moves the menu from z -1 at scale 1 to z 1026 at scale 0; at 0.5 it sits at 512.5.
			lp.z = -1 + ((1-timeScl)*1027);
			_inGameMenu.localPosition = lp;
		} else if(Globals.slomo) {
			// Rises toward 0.1 only when coming out of pause; from any value at or above 0.1, for
			// example 1, it snaps straight to 0.1.
			if(timeScl < 0.1f){
				timeScl += localDeltaT * 5;
			}else{
				timeScl = 0.1f;
			}
		} else {
			// Leaving pause or slow motion snaps straight back to 1 and returns the menu to z -1.
			if(timeScl < 1){
				timeScl = 1;
				Vector3 lp = _inGameMenu.localPosition;
				lp.z = -1;
				_inGameMenu.localPosition = lp;
			}else{
				timeScl = 1;
			}
		}
		deltaT = Time.fixedDeltaTime;
		
		// Keeps Time.timeScale within 0..100 before it is applied.
		timeScl = (timeScl < 0) ? 0 : timeScl;
		timeScl = (timeScl > 100) ? 100 : timeScl;
		
		Time.timeScale = timeScl;
		Pause = Globals.paused ();
		
		// For example, 6 players shows "/6".
		_lblPosTotal.text = "/" + Globals.numberOfPlayers.ToString();
		
		
		if(_raceData == null) {
			Debug.Log("_raceData NULL");
		}
		if(_raceData.players[0] == null) {
			Debug.Log("_raceData.players[0] NULL");
		}
		if(_raceData.players[0].pData == null) {
			Debug.Log("_raceData.players[0].pData NULL");
		}
		
		if(MathExt.formatTime(_raceData.players[0].pData.raceTime) == null) {
			Debug.Log("MathExt.formatTime(_raceData.players[0].pData.raceTime) NULL");
		}
		
		_lblTime.text = MathExt.formatTime(_raceData.players[0].pData.raceTime);
		_lblNitro.text = "Nitro: " + Mathf.FloorToInt(_raceData.players[0].nitro) + "%";

		_lblLapTime.text = MathExt.formatTime(_raceData.players[0].pData.lapTime);

		_lblBest.text = MathExt.formatTime(_raceData.players[0].pData.bestLap);

		_lblDamage.text = Mathf.FloorToInt(_raceData.players[0].damage) + "%";
		
		// Clamped to 1..Globals.numberOfLaps, so lap 0 shows as 1. The total shown after the slash
		// comes from _raceData.numberOfLaps.
		int lap = _raceData.players[0].pData.lap;
		if (lap < 1) {
			lap = 1;	
		}
		if (lap > Globals.numberOfLaps) {
			lap = Globals.numberOfLaps;
		}
		if (_lblPlayerLap) {
			_lblPlayerLap.text = "Lap " + lap + "/"+ _raceData.numberOfLaps;
		}
		
		if(_raceData.raceType == RaceData.RaceType.TimeTrial) {
			float timeleft = _raceData.raceTime;
			// At 15 or below the time turns red; nothing in this code sets it back.
			if(timeleft <= 15) {
				_lblPlayerTime.color = Color.red;
			}
			_lblPlayerTime.text = MathExt.formatTime(timeleft);
		}else{
			_lblPos.text = _raceData.positions[0].ToString();
			// Positions 1, 2 and 3 get st, nd and rd; every other value gets th.
			switch (_raceData.positions[0]) {
			case 1:
				_lblPosSuf.text = "st";
				break;
			case 2:
				_lblPosSuf.text = "nd";
				break;
			case 3:
				_lblPosSuf.text = "rd";
				break;
			default:
				_lblPosSuf.text = "th";
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Places the pre-race holder at z -1 and the game GUI at z 1026, then starts the countdown
	/// coroutine by name.
	/// </summary>
	public void startCountDown () {
		Globals.introCameraView = false;
		predRaceHolder.localPosition = new Vector3(0f,0f,-1);
		gameGuiHolder.localPosition = new Vector3(0f,0f,1026);
		StartCoroutine("StartCounting");	
	}
	System.Collections.IEnumerator StartCounting () {		
		// WaitForSeconds runs on scaled time, so at scale 1 the race starts 3.5 s after the call.
		yield return new WaitForSeconds(0.5f);
		playSFX(sfxEnum.countdown);
		GameObject.Find("_InGameGUI/Camera/Anchor/Countdown").animation.Play();
		
		yield return new WaitForSeconds(3.0f);
		
		Globals.raceIsOn = true;
		Globals.startRace ();

	}
	
	public void DisplayNotification(string nText,Color txtcolor,bool playSound = true) {
		GameObject notification = GameObject.Find ("_InGameGUI/Camera/Anchor/Notification/Notif");
		notification.transform.FindChild("Label").GetComponent<UILabel>().text = nText;
		notification.transform.FindChild("Label").GetComponent<UILabel>().color = txtcolor;
		// Stopping first makes a repeated notification restart its animation from the beginning.
		notification.animation.Stop();
		notification.animation.Play();
		// The sound plays only when the caller allows it and Globals.soundEnabled is true.
		if(playSound && Globals.soundEnabled)
			playSFX(sfxEnum.notification);
	}
	
	
	public void updateNumOfPlayers(){}
	

	
	public void updateNitroLines(float a) {
		// The integer overload of Random.Range returns a z angle from 0 to 359.
		nitroLines.localEulerAngles = new Vector3(0,180,UnityEngine.Random.Range(0,360));
	}
		
	public void disableNitroLines() {
		nitroLines.localEulerAngles = new Vector3(0,180,0);
	}
	
	
	//audio
	
	
	
	public void playSFX (sfxEnum sfx)
	{
		// Each case plays its clip once at a fixed volume scale; values with no case play nothing.
		switch (sfx) {
		case sfxEnum.countdown:
			_audioSrc.PlayOneShot(sndCountdown,0.7f);
			break;
		case sfxEnum.lostrace:
			_audioSrc.PlayOneShot(sndLooser, 1.0f);
			break;
		case sfxEnum.nitro:
			_audioSrc.PlayOneShot(sndPickupNitro, 0.5f);
			break;
		case sfxEnum.repair:
			_audioSrc.PlayOneShot(sndPickupRepair, 0.8f);
			break;
		case sfxEnum.notification:
			_audioSrc.PlayOneShot(sndNotification, 0.4f);
			break;
		}
	}
}
