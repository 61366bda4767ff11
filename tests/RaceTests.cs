/*
 * Plays races through the Game harness. StartRace leaves the player at index 0 of the race data
 * after the intro and countdown, and optional skips choose other race types. Laps advances a car's
 * waypoints directly, so lap, finish and elimination rules run without driving; in the finishing
 * test, 1 waypoint to cross the line and then 8 per lap make 25 for three laps. Results are read
 * from HUD labels under Hud, Globals flags, car fields and host output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests {
	/// <summary>
	/// Common path prefix of the in-race HUD.
	/// </summary>
	const string Hud = "_InGameGUI/Camera/Anchor/";

	static MCar Player {
		get { return Globals._raceData.players[0]; }
	}

	/// <summary>
	/// Each nextWaypoint call counts as passing one waypoint; no physics frame runs between the
	/// calls.
	/// </summary>
	static void Laps(MCar car, int waypoints) {
		for (int i = 0; i < waypoints; i++) car.pData.nextWaypoint();
	}

	[Fact]
	public void AnyKeyEndsTheIntroAndTheRaceStartsAfterTheCountdown() {
		Game g = new Game();
		// Sixty frames into the intro the camera is shaken away from its rest position. A key
		// press (C here) ends the intro, zeroes the shake and starts the countdown sound and
		// animation, and the race only goes live 160 frames later.
		g.Run("frames 1", "click UIRoot/Camera/Anchor/Panel/choosing/btnStartRace", "frames 60");
		Assert.True(Globals.introCameraView);
		Transform shaken = GameObject.Find("CameraRig/CameraObj").transform;
		Assert.True(Vector3.Distance(new Vector3(0, 3, -8), shaken.localPosition) > 0.001f);
		g.Run("frames 1 C", "frames 60");
		Assert.Equal(Vector3.zero.ToString(), shaken.localPosition.ToString());
		Assert.Contains("countdown (one shot) vol 0.70", Game.Get<AudioSource>("_InGameGUI").Sounding());
		Assert.True(Game.Get<Animation>(Hud + "Countdown").isPlaying);
		Assert.False(Globals.raceIsOn);
		Assert.Equal("engineStart", Game.Get<AudioSource>("Opponent3").clip.name);
		g.Run("frames 160");
		Assert.True(Globals.raceIsOn);
	}

	[Fact]
	public void KeyboardDrivesSteersBrakesBurnsNitroAndResets() {
		Game g = new Game();
		g.StartRace();
		// Holding up for 180 frames passes 15 units/s forward speed and x = 20 while staying
		// grounded. Steering left then keeps yaw between 0 and 85 with pitch and roll within 20
		// degrees.
		g.Run("frames 180 UpArrow");
		Assert.True(Player.forwardSpeed > 15);
		Assert.True(Player.transform.position.x > 20);
		Assert.True(Player.isGrounded());
		g.Run("frames 60 UpArrow LeftArrow");
		Assert.InRange(Player.transform.eulerAngles.y, 0, 85);
		Vector3 e = Player.transform.eulerAngles;
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(e.z, 0)) < 20 && Mathf.Abs(Mathf.DeltaAngle(e.x, 0)) < 20, e.ToString());
		// Braking drives motor input to -1 and lights the stop lights.
		g.Run("frames 10 DownArrow");
		Assert.Equal(-1, Player.motorInput);
		Assert.True(Game.Get<Light>("PlayerCar/Lights/LightsCar5/StopLightL").intensity > 0);
		// Sixty frames of nitro take it from 50 to about 40, and the left flame is scaled above 3
		// while it burns.
		Player.addNitro(50);
		g.Run("frames 60 UpArrow LeftControl");
		Assert.InRange(Player.nitro, 39, 41);
		Assert.Equal(1, Player.nitroUsing);
		Assert.True(Player.transform.FindChild("NitroFlameL").localScale.x > 3);
		// R puts the car back on the track at z -50 facing yaw 90.
		g.Run("frames 1 R");
		Assert.Equal(-50, Player.transform.position.z, 1);
		Assert.Equal(90, Player.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void OpponentsDriveTheTrackByThemselves() {
		Game g = new Game();
		g.StartRace();
		// After 1500 frames every opponent has passed more than five waypoints and none has died.
		g.Run("frames 1500");
		foreach (MCar ai in Globals._raceData.players.Skip(1)) {
			Assert.True(ai.pData.destination > 5, ai.name + " at " + ai.pData.destination);
			Assert.False(ai.dead);
		}
	}

	[Fact]
	public void FinishingRecordsTimesAndDisablesNextRaceUnlessFirst() {
		Game g = new Game();
		g.StartRace();
		MCar rival = Globals._raceData.players[1];
		// The rival is pushed 25 waypoints ahead first, so the player finishes second. The end
		// table slides into place, the notice names Driver #2, and Next stays disabled.
		Laps(rival, 25);
		g.Run("frames 60");
		// Laps of about 60, 90 and 120 frames make the first lap the best, at about one second.
		Laps(Player, 1);
		g.Run("frames 60");
		Laps(Player, 8);
		g.Run("frames 90");
		Laps(Player, 8);
		g.Run("frames 120");
		Laps(Player, 8);
		g.Run("frames 2");
		Assert.True(Globals.playerFinished);
		Assert.Equal(new Vector3(200, 150, 1026).ToString(), Game.Get<EndRaceTable>(Hud + "EndRacePanel").transform.localPosition.ToString());
		Assert.InRange(Player.pData.bestLap, 0.95f, 1.05f);
		Assert.Equal(MathExt.formatTime(Player.pData.bestLap), Game.Text(Hud + "EndRacePanel/racer2/lbl_bestlap"));
		Assert.Equal("Driver #2 finished!", Game.Text(Hud + "Notification/Notif/Label"));
		g.Run("click " + Hud + "EndRacePanel/btnNext");
		Assert.Contains(Hud + "EndRacePanel/btnNext is disabled", g.Output);
	}

	[Fact]
	public void TimeTrialCountsDownToTimeUpAndFinishingIsWellDone() {
		Game g = new Game();
		// Two RightArrow skips choose the reversed time trial with about 240 seconds on the clock.
		// Passing 25 waypoints ends it with Well done.
		g.StartRace("frames 1 RightArrow", "frames 1 RightArrow");
		RaceData race = Globals._raceData;
		Assert.Equal(RaceData.RaceType.TimeTrial, race.raceType);
		Assert.True(race.reversed);
		Assert.InRange(race.raceTime, 239, 240);
		Laps(Player, 25);
		Assert.Equal("Well done!", Game.Text(Hud + "GoodNews/Label"));

		g = new Game();
		g.StartRace("frames 1 RightArrow", "frames 1 RightArrow");
		// With the clock forced to 0.5 s, the race stops with Time is up and the player dead.
		Globals._raceData.raceTime = 0.5f;
		g.Run("frames 60");
		Assert.Equal("Time is up!", Game.Text(Hud + "BadNews/Label"));
		Assert.False(Globals.raceIsOn);
		Assert.True(Player.dead);
	}

	[Fact]
	public void KnockoutEliminatesTheLastDriverEachLap() {
		Game g = new Game();
		// One skip gives the three-lap knockout. Once all cars have crossed the line and cars 1
		// and 2 finish a lap, car 3 is out, leaving three players. After car 1's next lap the
		// player is eliminated.
		g.StartRace("frames 1 RightArrow");
		Assert.Equal(RaceData.RaceType.Elimination, Globals._raceData.raceType);
		Assert.Equal(3, Globals.numberOfLaps);
		MCar[] cars = Globals._raceData.players;
		foreach (MCar c in cars) Laps(c, 1);
		g.Run("frames 2");
		Laps(cars[1], 8);
		g.Run("frames 2");
		Laps(cars[2], 8);
		Assert.True(cars[3].dead);
		Assert.Equal(3, Globals.numberOfPlayers);
		Assert.Equal("Driver eliminated!", Game.Text(Hud + "Notification/Notif/Label"));
		g.Run("frames 2");
		Laps(cars[1], 8);
		Assert.True(Player.dead);
		Assert.Equal("Eliminated!", Game.Text(Hud + "BadNews/Label"));
	}

	[Fact]
	public void CrashesDentTheCarAndAHundredDamageWrecksIt() {
		Game g = new Game();
		g.StartRace();
		Vector3[] before = Player.transform.FindChild("CarGraphics").GetComponent<MeshFilter>().mesh.vertices;
		// Hitting the obstacle at 20 units/s causes more than 1 damage and dents the mesh, with
		// sparks and a crash sound. Starting from 99, the same crash wrecks the car, and the
		// wrecked car still shows motor input above 0.9.
		Player.transform.position = new Vector3(116, 0.4f, -50);
		Player.rigidbody.velocity = new Vector3(20, 0, 0);
		g.Run("frames 10");
		Assert.True(Player.damage > 1);
		Assert.NotEqual(before, Player.transform.FindChild("CarGraphics").GetComponent<MeshFilter>().mesh.vertices);
		Assert.True(Game.Get<ParticleSystem>("collisionSparks").particleCount > 0);
		Assert.Contains(GameObject.Find("PlayerCar/CarSounds").GetComponents<AudioSource>(), s => s.clip != null && s.clip.name.StartsWith("crash"));

		Player._damage = 99;
		Player.transform.position = new Vector3(116, 0.4f, -50);
		Player.rigidbody.velocity = new Vector3(20, 0, 0);
		g.Run("frames 10");
		Assert.True(Player.dead);
		Assert.Equal("WRECKED!", Game.Text(Hud + "BadNews/Label"));
		Player.rigidbody.velocity = new Vector3(-20, 0, 0);
		g.Run("frames 2");
		Assert.True(Player.motorInput > 0.9f);
	}

	[Fact]
	public void AnOpponentsWreckIsNotified() {
		Game g = new Game();
		g.StartRace();
		MCar rival = Globals._raceData.players[2];
		// A rival wreck shows its own notice and does not count as the player finishing.
		rival._damage = 99;
		rival.transform.position = new Vector3(116, 0.4f, -50);
		rival.transform.eulerAngles = new Vector3(0, 90, 0);
		rival.rigidbody.velocity = new Vector3(20, 0, 0);
		g.Run("frames 10");
		Assert.True(rival.dead);
		Assert.Equal("Opponent wrecked!", Game.Text(Hud + "Notification/Notif/Label"));
		Assert.False(Globals.playerFinished);
	}

	[Fact]
	public void PickupsRepairAndFillNitroOnlyWhenUsable() {
		Game g = new Game();
		g.StartRace();
		GameObject nitro = GameObject.Find("Track/Nitro"), repair = GameObject.Find("Track/Repair");
		// A full tank leaves the nitro pickup in place, and an undamaged car leaves the repair
		// pickup in place. With nitro at 10, the pickup is taken and gives 10 + 25 = 35.
		Player.addNitro(100);
		Player.transform.position = nitro.transform.position;
		g.Run("frames 3");
		Assert.True(nitro.activeSelf);
		Player.nitro = 10;
		Player.transform.position = repair.transform.position;
		g.Run("frames 3");
		Assert.True(repair.activeSelf);
		Player.transform.position = nitro.transform.position;
		g.Run("frames 3");
		Assert.False(nitro.activeSelf);
		Assert.Equal(35, Player.nitro);
		Assert.Equal("Nitro +25%", Game.Text(Hud + "Notification/Notif/Label"));

		// Repair takes damage from 50 to 30, taking 20 off.
		Player._damage = 50;
		Player.transform.position = repair.transform.position;
		g.Run("frames 3");
		Assert.False(repair.activeSelf);
		Assert.Equal(30, Player.damage);
		Assert.Equal("Damage Repair +20%", Game.Text(Hud + "Notification/Notif/Label"));
	}

	[Fact]
	public void HudShowsTimesPlaceDamageNitroLapAndTheMinimap() {
		Game g = new Game();
		g.StartRace();
		// The HUD shows five racers, lap 1/3, zero damage and nitro, and no best lap yet.
		g.Run("frames 120 UpArrow");
		Assert.Equal("/5", Game.Text(Hud + "InGame/Place/lblPosTotal"));
		string pos = Game.Text(Hud + "InGame/Place/lblPos");
		// The suffix follows the shown place: 1 gives "st" and both 4 and 5 give "th".
		Assert.Equal(new[] { "st", "nd", "rd", "th", "th" }[int.Parse(pos) - 1], Game.Text(Hud + "InGame/Place/lblPosSuf"));
		Assert.Equal("Lap 1/3", Game.Text(Hud + "InGame/lblPlayerLap"));
		Assert.Equal("0%", Game.Text(Hud + "InGame/lblDamage"));
		Assert.Equal("Nitro: 0%", Game.Text(Hud + "InGame/lblNitro"));
		Assert.StartsWith("00:02:", Game.Text(Hud + "InGame/lblTime"));
		Assert.Equal("--:--:--", Game.Text(Hud + "InGame/lblBest"));
		Assert.NotEqual(10, Game.Get<spdMeter>(Hud + "InGame/Speedo/needle").transform.localEulerAngles.z, 0);
		Material map = Game.Get<Renderer>(Hud + "InGame/Minimap/circle").materials[0];
		// The minimap offset is x/2000 + 0.375; for example, x = 40 gives 0.395.
		Assert.Equal(Player.transform.position.x / 2000 + 0.375f, map.GetTextureOffset("_MainTex").x, 3);
		Assert.Equal("minimapTrack2", map.mainTexture.name);
		// Opponent 4 moved to (0, 0.4, 180) is hidden from the minimap, while opponent 1's marker
		// stays shown.
		Globals._raceData.players[4].transform.position = new Vector3(0, 0.4f, 180);
		g.Run("frames 1");
		Assert.False(Game.Get<Renderer>(Hud + "InGame/Minimap/ai4").enabled);
		Assert.True(Game.Get<Renderer>(Hud + "InGame/Minimap/ai1").enabled);
		// A roll of 350 tilts the HUD anchor by between -4 and -0.5 degrees. The track arrows keep
		// a texture scale of 1 while their offset moves.
		Player.transform.eulerAngles = new Vector3(0, 90, 350);
		g.Run("frames 1 UpArrow");
		Assert.InRange(Mathf.DeltaAngle(0, GameObject.Find("_InGameGUI/Camera/Anchor").transform.localEulerAngles.z), -4, -0.5f);
		Assert.Equal(180, GameObject.Find(Hud + "NitroFx/lines").transform.localEulerAngles.y, 1);
		Material arrows = Game.Get<Renderer>("Track/Arrows").sharedMaterials[1];
		Assert.Equal(1, arrows.GetTextureScale("_MainTex").x);
		Assert.NotEqual(0, arrows.GetTextureOffset("_MainTex").x);
	}

	[Fact]
	public void TimeLeftTurnsRedInTheLastFifteenSeconds() {
		Game g = new Game();
		// The time-trial clock starts white. With 15.5 s left, after 60 frames it is red and reads
		// 14 s, and the time trial has no Place element.
		g.StartRace("frames 1 RightArrow", "frames 1 RightArrow");
		g.Run("frames 1");
		Assert.Equal(Color.white, Game.Get<UILabel>(Hud + "InGame/Time/lblPlayerTime").color);
		Globals._raceData.raceTime = 15.5f;
		g.Run("frames 60");
		Assert.Equal(Color.red, Game.Get<UILabel>(Hud + "InGame/Time/lblPlayerTime").color);
		Assert.StartsWith("00:14:", Game.Text(Hud + "InGame/Time/lblPlayerTime"));
		Assert.Null(GameObject.Find(Hud + "InGame/Place"));
	}

	[Fact]
	public void PauseMenuEasesTimeAndItsButtonsAct() {
		Game g = new Game();
		g.StartRace();
		// Pausing stops time and moves the pause menu to z 1026, and Resume restores time and
		// moves it to z -1. The pause menu's sound button turns sound off.
		g.Run("frames 1 Escape", "frames 30");
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(1026, Game.Get<Transform>(Hud + "PauseMenu").localPosition.z, 0);
		g.Run("click " + Hud + "PauseMenu/btnResume", "frames 2");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(-1, Game.Get<Transform>(Hud + "PauseMenu").localPosition.z, 0);
		g.Run("click " + Hud + "PauseMenu/btnSound");
		Assert.Equal("Sound: OFF", Game.Text(Hud + "PauseMenu/btnSound/Label"));
		Assert.False(Globals.soundEnabled);
		g.Run("click " + Hud + "PauseMenu/btnWalkthrough");
		Assert.Contains("[url] http://youtu.be/BSlb1rkoa04", g.Output);
		// RightArrow from the pause menu loads scene 3 at normal time, and Restart shows one more
		// interstitial.
		g.Run("frames 1 Escape", "frames 30", "frames 1 RightArrow", "frames 30");
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(1, Time.timeScale);
		int shown = g.Output.Count(l => l.Contains("OnPresentScreenInterstitial"));
		g.Run("click " + Hud + "PauseMenu/btnRestart", "frames 1");
		Assert.Equal(shown + 1, g.Output.Count(l => l.Contains("OnPresentScreenInterstitial")));
		// After these keys the level is 2. Next on the end panel gives level 3 on scene 4, and
		// Main returns to scene 0.
		g.Run("frames 1 LeftArrow", "frames 30", "frames 1 RightArrow", "frames 1");
		Assert.Equal(2, Globals.level);
		g.Run("frames 30", "click " + Hud + "EndRacePanel/btnNext", "frames 30");
		Assert.Equal(3, Globals.level);
		Assert.Equal(4, Application.loadedLevel);
		g.Run("click " + Hud + "PauseMenu/btnMain", "frames 30");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void CameraCyclesViewsSlowsTimeAndWidensForNitro() {
		Game g = new Game();
		g.StartRace();
		Transform rig = GameObject.Find("CameraRig").transform;
		// The default view trails more than 5 units behind the car. The first C switches to Hood
		// at the car's yaw, the second rises above y 20, and M slows time to 0.1 until it is
		// pressed again.
		g.Run("frames 60 UpArrow");
		Assert.True(rig.position.x < Player.transform.position.x - 5);
		g.Run("frames 1 C");
		Assert.Equal(CameraFollowAlt.camType.Hood, Game.Get<CameraFollowAlt>("CameraRig").cameraView);
		Assert.Equal(Player.transform.eulerAngles.y, rig.eulerAngles.y, 1);
		g.Run("frames 1 C");
		Assert.True(rig.position.y > 20);
		g.Run("frames 1 C", "frames 1 M", "frames 30");
		Assert.Equal(0.1f, Time.timeScale);
		g.Run("frames 1 M", "frames 1");
		Assert.Equal(1, Time.timeScale);
		Player.addNitro(100);
		// Burning nitro widens the field of view past 61.
		g.Run("frames 60 UpArrow LeftControl");
		Assert.True(Game.Get<Camera>("CameraRig/CameraObj").fieldOfView > 61);
		// After the car is moved to z -30 facing +z, the rig's z is above -31 - 7 + 2 = -36 within
		// two frames.
		Player.transform.position = new Vector3(-10, 0.4f, -30);
		Player.transform.eulerAngles = new Vector3(0, 0, 0);
		g.Run("frames 2");
		Assert.True(rig.position.z > -31 - 7 + 2);
		// Once the car is dead, the rig's yaw changes over 30 frames.
		Player.dead = true;
		float yaw = rig.eulerAngles.y;
		g.Run("frames 30");
		Assert.NotEqual(yaw, rig.eulerAngles.y, 0);
	}

	[Fact]
	public void SoundFollowsTheGameAndItsSwitch() {
		Game g = new Game();
		g.StartRace();
		// Opponents are disabled so that only the player's sounds are checked. A volume of 0
		// counts as muted, and pausing stops the engine.
		foreach (MCar ai in Globals._raceData.players.Skip(1)) ai.gameObject.SetActive(false);
		g.Run("frames 60");
		Assert.True(Game.Get<AudioSource>("PlayerCar").isPlaying);
		Globals.setVolume(0);
		Assert.True(Globals.getMuted());
		g.Run("frames 1 Escape", "frames 1");
		Assert.False(Game.Get<AudioSource>("PlayerCar").isPlaying);
		g.Run("frames 1 Escape");
		// Nitro plays on the third car source. shootSmoke with a count of 2 emits two particles,
		// and the second source, the skid, plays on the next frame, while the nitro source holds
		// the stop sound at 0.3.
		Player.addNitro(50);
		g.Run("frames 30 UpArrow LeftControl");
		AudioSource[] sources = GameObject.Find("PlayerCar/CarSounds").GetComponents<AudioSource>();
		Assert.Equal("nitro", sources[2].clip.name);
		Assert.True(sources[2].isPlaying);
		Player.shootSmoke(Player.transform.position, 2);
		Assert.Equal(2, Game.Get<ParticleSystem>("tireSmoke").particleCount);
		Assert.Equal("skid", sources[1].clip.name);
		g.Run("frames 1 UpArrow");
		Assert.True(sources[1].isPlaying);
		Assert.Contains("nitroStop vol 0.30", sources[2].Sounding());
		// With sound disabled, starting the engine and crashing play nothing.
		Globals.soundEnabled = false;
		Player.startEngine();
		Assert.False(Game.Get<AudioSource>("PlayerCar").isPlaying);
		Player.transform.position = new Vector3(116, 0.4f, -50);
		Player.rigidbody.velocity = new Vector3(20, 0, 0);
		g.Run("frames 10");
		Assert.DoesNotContain(GameObject.Find("PlayerCar/CarSounds").GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name.StartsWith("crash"));
	}

	[Fact]
	public void TouchButtonsDriveOnAndroidAndWorkTheMenu() {
		Game g = new Game(RuntimePlatform.Android);
		// On Android a tap ends the intro, and TouchScript reports 72 DPI.
		g.Run("frames 1", "click UIRoot/Camera/Anchor/Panel/choosing/btnStartRace", "frames 30", "frames 1 Mouse0", "frames 240");
		Assert.True(Globals.raceIsOn);
		Assert.Equal(72, Game.Get<TouchScript.TouchManager>("TouchScript").LiveDPI);
		// Holding the up and left buttons gives full inputs. Ten released frames bring the motor
		// input down to 0.5, easing 0.05 per frame from 1.
		g.Run("touch " + Hud + "Touch/btnUp", "touch " + Hud + "Touch/btnLeft", "frames 60");
		Assert.Equal(1, Player.motorInput);
		Assert.Equal(-1, Player.steeringInput);
		g.Run("release " + Hud + "Touch/btnUp", "release " + Hud + "Touch/btnLeft", "frames 10");
		Assert.Equal(0.5f, Player.motorInput, 2);
		// Sixty frames on the nitro button take it from 20 to about 10.
		Player.addNitro(20);
		g.Run("touch " + Hud + "Touch/btnNitro", "frames 60");
		Assert.InRange(Player.nitro, 9, 11);
		// The pause button toggles pause, and reset clears ResetKey once it has moved the car.
		g.Run("release " + Hud + "Touch/btnNitro", "touch " + Hud + "Touch/btnPause", "frames 2");
		Assert.True(Globals.paused());
		g.Run("touch " + Hud + "Touch/btnPause", "frames 2", "touch " + Hud + "Touch/btnReset", "frames 1");
		Assert.False(Globals.paused());
		Assert.False(UniversalInput.ResetKey);
		Assert.Equal(-50, Player.transform.position.z, 1);
		// Skip raises the level to 2, and Prev brings it back to 1.
		g.Run("touch " + Hud + "Touch/btnSkip", "frames 1");
		Assert.Equal(2, Globals.level);
		g.Run("frames 30", "touch " + Hud + "Touch/btnPrev", "frames 1");
		Assert.Equal(1, Globals.level);
	}
}
