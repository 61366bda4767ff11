/*
 * The game's scenes, built in code in build order: only the objects, components and inspector
 * values that each scene's scripts look up, by the names and paths they use, with placeholder art
 * (plain materials, a box mesh, silent clips of a set length). One small track serves every level.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using TouchScript;
using TouchScript.Gestures;
using UnityEngine;

/// <summary>
/// Builds the game's scenes from code. Register hands each builder to Host.AddScene together with
/// its scene name or names, in build order. Each scene builder starts with Begin, which empties the
/// path cache, and then creates objects through At. The material and clip caches are never emptied,
/// so those instances are shared by every scene.
/// </summary>
public static class Scenes {
	/// <summary>Race levels in LoadigScreenScript's order with its race info: type, laps, time, opponents.</summary>
	static readonly object[][] races = {
		new object[] { "r01_Race_day_02_race Input", RaceData.RaceType.Race, 3, 0f, 4 },
		new object[] { "r02_Race_rain_01_knockout", RaceData.RaceType.Elimination, 3, 0f, 3 },
		new object[] { "r03_Race_sunset_04r_time", RaceData.RaceType.TimeTrial, 3, 240f, 0 },
		new object[] { "r04_Race_fog_03_race", RaceData.RaceType.Race, 3, 0f, 4 },
		new object[] { "r05_Race_rain_01r_time", RaceData.RaceType.TimeTrial, 4, 145f, 0 },
		new object[] { "r06_Race_day_03r_knockout", RaceData.RaceType.Elimination, 3, 0f, 3 },
		new object[] { "r07_Race_sunset_04_race", RaceData.RaceType.Race, 3, 0f, 4 },
		new object[] { "r08_Race_fog_02r_knockout", RaceData.RaceType.Elimination, 3, 0f, 3 },
	};

	/// <summary>The track's waypoints: a 200 by 100 loop with a sharp turn at each corner.</summary>
	static readonly Vector3[] track = {
		new Vector3(0, 0, -50), new Vector3(100, 0, -50), new Vector3(100, 0, 0), new Vector3(100, 0, 50),
		new Vector3(0, 0, 50), new Vector3(-100, 0, 50), new Vector3(-100, 0, 0), new Vector3(-100, 0, -50),
	};

	/// <summary>
	/// Used twice: as the IAS package name and as the id in the shop button's store link.
	/// </summary>
	public const string AndroidPackage = "com.example.racer";
	/// <summary>
	/// Written only by Register. FrontScreen reads it each time it builds, so it holds the address
	/// that Register was last given.
	/// </summary>
	static string adFeedUrl;
	/// <summary>
	/// Maps a full slash path, such as "Track/WallX1", to the object built for it in the current
	/// scene. Begin clears it, so a scene that is built again gets new objects instead of those
	/// from an earlier build.
	/// </summary>
	static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
	/// <summary>
	/// Keyed by material name and never cleared. Mat hands back the same instance for a name in
	/// every scene. Draw does not use this cache.
	/// </summary>
	static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
	/// <summary>
	/// Keyed by clip name and never cleared. A clip's length is fixed by the first Clip call for
	/// that name: after Clip("skid", 0.5f), a later Clip("skid", 2) still gives the 0.5 second
	/// clip.
	/// </summary>
	static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	/// <summary>Registers every scene in build order; IAS is pointed at the ad feed at this address.</summary>
	public static void Register(string adFeedBaseUrl) {
		adFeedUrl = adFeedBaseUrl;
		// One builder is registered under three scene names, so each of them builds the same front
		// screen.
		Host.AddScene(FrontScreen, "FrontScreen3D", "FrontScreen3D2", "carSelectionScreen");
		Host.AddScene(LoadingScreen, "LoadingScreen");
		foreach (object[] race in races) {
			// Each lambda captures its own row, and Race builds from that row when the lambda is
			// called.
			object[] r = race;
			// The row's first entry, the level name, is also the scene name that is registered.
			Host.AddScene(() => Race(r), (string)r[0]);
		}
		Host.AddScene(WinScreen, "WinscreenSR2");
	}

	// ---------------------------------------------------------------- building blocks

	/// <summary>The object at this path, made (with its parents) when the scene has none yet.</summary>
	static GameObject At(string path, float x = 0, float y = 0, float z = 0) {
		GameObject go;
		// An existing path is returned as it is, and x, y and z are then ignored, so a second call
		// cannot move it.
		if (made.TryGetValue(path, out go)) return go;
		int cut = path.LastIndexOf('/');
		// Only the part after the last slash becomes the name. For "A/B/C", cut is 3 and the new
		// object is "C".
		go = new GameObject(path.Substring(cut + 1));
		// Recursion makes any missing parents first: "A/B" and then "A", which has no slash, so
		// cut is -1 and it gets no parent. Parents made this way sit at local zero.
		if (cut > 0) go.transform.SetParent(At(path.Substring(0, cut)).transform);
		// Local position, so the offset is relative to the parent made just above.
		go.transform.localPosition = new Vector3(x, y, z);
		return made[path] = go;
	}

	/// <summary>Sets a serialized field, public or private, as the inspector does.</summary>
	static void Set(object target, string field, object value) {
		// GetField gives null for a name the type does not declare, and SetValue then throws
		// NullReferenceException. A value of the wrong type throws ArgumentException. Private
		// fields declared only on a base class are not found with these flags.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static Material Mat(string name) {
		if (!materials.ContainsKey(name)) materials[name] = new Material(name);
		return materials[name];
	}

	static AudioClip Clip(string name, float length = 1) {
		if (!clips.ContainsKey(name)) clips[name] = new AudioClip(name, length);
		return clips[name];
	}

	static Renderer Draw(string path, params string[] mats) {
		Renderer r = At(path).AddComponent<MeshRenderer>();
		// Unlike Mat, this makes new Material objects on every call, so no two renderers share
		// one.
		r.materials = System.Array.ConvertAll(mats, m => new Material(m));
		return r;
	}

	static UILabel Label(string path, string text) {
		UILabel l = At(path).AddComponent<UILabel>();
		l.text = text;
		return l;
	}

	static T Button<T>(string path, string label = null) where T : Component {
		// Program's click command checks this UIButton's isEnabled before it sends the message.
		At(path).AddComponent<UIButton>();
		// Only null skips the label. An empty string, as for btnSound, still makes a Label child
		// with empty text.
		if (label != null) Label(path + "/Label", label);
		// The T component is returned so the caller can set its action.
		return At(path).AddComponent<T>();
	}

	static BoxCollider Box(string path, Vector3 position, Vector3 size, int layer, bool trigger = false) {
		// The position only takes effect when the path is new, as At ignores it otherwise.
		GameObject go = At(path, position.x, position.y, position.z);
		go.layer = layer;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	static void Begin() {
		// Only the path cache is reset. Materials and clips carry over between scenes.
		made.Clear();
	}

	// ---------------------------------------------------------------- scenes

	static void FrontScreen() {
		Begin();
		// Kept across levels; a second copy destroys itself when the front screen loads again.
		IAS ias = At("IAS").AddComponent<IAS>();
		// Private serialized fields are written through Set, by reflection.
		Set(ias, "m_platform", MELRATEC.Enums.Store.GooglePlay);
		Set(ias, "m_showDebugButtons", true);
		ias.TimeOutForRetrievingAdInfoInSecond = 10;
		ias.TimeOutForRetrievingImageInSecond = 10;
		ias.AndroidPackageName = AndroidPackage;
		ias.IOSAppId = "id000000001";
		// Points IAS at the ad feed address that Register received.
		Set(ias, "m_baseUrl", adFeedUrl);
		AdIHA adIHA = At("IAS").AddComponent<AdIHA>();
		adIHA.m_guiSkin = new GUISkin { customStyles = new[] { new GUIStyle { name = "Ad" } } };
		Set(At("IAS").AddComponent<MELRATEC.IASListener>(), "m_debug", true);
		At("AdInter").AddComponent<AdmobAdListener>();
		AdInter inter = At("AdInter").AddComponent<AdInter>();
		Set(inter, "m_platform", AdInter.Platform.GooglePlay);
		Set(inter, "m_googleplayInterstitialId", "ca-app-pub-0000000000000000/0000000000");
		At("DarkMatter").AddComponent<DarkMatter>();
		Set(At("DarkMatter/Console").AddComponent<Helper.Console>(), "m_key", KeyCode.BackQuote);

		// The showroom: the car spins, its body shows the chosen colour and decal.
		BikeSelectionRoom room = At("FrontScreenGuiCamera").AddComponent<BikeSelectionRoom>();
		// These come from the Mat cache, so loading the front screen again reuses the same five
		// colour and five decal instances.
		room.carColor = new[] { Mat("Red"), Mat("Blue"), Mat("Green"), Mat("Yellow"), Mat("Black") };
		room.carDecal = new[] { Mat("Decal1"), Mat("Decal2"), Mat("Decal3"), Mat("Decal4"), Mat("Decal5") };
		room.carlights = At("FrontScreenGuiCamera/CarLights").transform;
		// Five light sets are made, and each starts inactive.
		for (int i = 1; i <= 5; i++) At("FrontScreenGuiCamera/CarLights/LightsCar" + i).SetActive(false);
		// Red and Decal1 go through Draw, so these are new instances and not the ones in carColor
		// and carDecal.
		Draw("FrontScreenGuiCamera/CarBody", "Red", "Decal1");
		At("FrontScreenGuiCamera/WheelFL").AddComponent<wheelRotatingAnim>();
		At("FrontScreenGuiCamera/WheelRL").AddComponent<wheelRotatingAnim>();
		At("FrontScreenCamera").AddComponent<FrontScreenCamera>();
		At("FrontScreenCamera/Main Camera", 0, 3, -10).AddComponent<Camera>();
		// Tagged MainCamera. The race and win scenes tag their own cameras the same way.
		At("FrontScreenCamera/Main Camera").tag = "MainCamera";

		string panel = "UIRoot/Camera/Anchor/Panel/";
		string[] actions = { "NextCar", "PrevCar", "NextColor", "PrevColor", "StartRace" };
		// Each name must be a member of carSelectionMenu.carMenu, or Enum.Parse throws while the
		// scene builds. The button paths come out as "…/choosing/btnNextCar" and so on.
		foreach (string a in actions)
			Button<carSelectionMenu>(panel + "choosing/btn" + a).action = (carSelectionMenu.carMenu)System.Enum.Parse(typeof(carSelectionMenu.carMenu), a);
		At(panel + "newOrContinue", 0, 0, -1000);
		Button<carSelectionMenu>(panel + "newOrContinue/btnNew").action = carSelectionMenu.carMenu.StartNew;
		Button<carSelectionMenu>(panel + "newOrContinue/btnContinue").action = carSelectionMenu.carMenu.Continue;
		foreach (GetItOn.Store store in new[] { GetItOn.Store.Itunes, GetItOn.Store.GooglePlay, GetItOn.Store.Amazon })
			Set(Button<GetItOn>(panel + "stores/btn" + store), "m_store", store);
		Button<OpenStorScript>(panel + "stores/btnShop").StoreLink = "https://play.google.com/store/apps/details?id=" + AndroidPackage;
		LabelHolder holder = At("UIRoot/Labels").AddComponent<LabelHolder>();
		// The label's text starts out as the translation key itself.
		holder.Labels.Add(new LabelTranslationDetails("menu.title", Label(panel + "choosing/lblTitle", "menu.title")));
		holder.Labels.Add(new LabelTranslationDetails("menu.start", Label(panel + "choosing/btnStartRace/Label", "menu.start")));

		// The 3D text menu.
		At("Menus").AddComponent<Animation>().Play();
		At("Menus").AddComponent<MainMenu>();
		// Nine 3D text buttons. Each is placed one unit below the last: "resume" sits at y 0 and
		// "newGame" at y -8.
		string[] menu = { "resume", "restart", "nextrace", "startrace", "gotoPickScreen", "backToMain", "quitGame", "soundToggle", "newGame" };
		for (int i = 0; i < menu.Length; i++) {
			GameObject b = At("Menus/" + menu[i], 0, -i, 0);
			b.AddComponent<AudioSource>();
			btnScript s = b.AddComponent<btnScript>();
			s.txtMesh = b.AddComponent<TextMesh>();
			s.txt = menu[i].ToUpper();
			s.clickAction = menu[i];
			// Only the sound toggle is a switch button. The "Sound: " prefix is set on every
			// button anyway.
			s.switchBtn = menu[i] == "soundToggle";
			s.swchBtnString = "Sound: ";
			s.customColors = true;
			s.txtColor = Color.white;
			s.txtHLcolor = Color.yellow;
			// Every menu button shares the same two cached clip instances.
			s.overSnd = Clip("menuOver", 0.2f);
			s.clickSnd = Clip("menuClick", 0.2f);
		}
		At("Menus/quitGame").AddComponent<DisableStuffForWeb>();
		At("ClickFx").AddComponent<Click>().m_effect = At("ClickFx/Effect");
		At("EditorGuides").AddComponent<PlaybackWindowSizer>();
	}

	static void LoadingScreen() {
		Begin();
		Draw("UICam/Camera/Anchor/PredRace/map", "Minimap");
		Label("UICam/Camera/Anchor/PredRace/RaceInfo", "");
		At("UICam/Camera/Anchor/PredRace/info");
		At("UICam/Camera/Anchor/PredRace/infoBG");
		At("Loader").AddComponent<LoadigScreenScript>();
	}

	static void Race(object[] info) {
		Begin();
		string name = (string)info[0];
		RaceData.RaceType type = (RaceData.RaceType)info[1];
		// A reversed level has "_" followed by two digits and "r_" in its name.
		// "r03_Race_sunset_04r_time" matches on "_04r_". "r01_Race_day_02_race Input" has no
		// match. Of the eight races, r03, r05, r06 and r08 are reversed.
		bool reversed = Regex.IsMatch(name, @"_\d\dr_");

		// Track: ground, barriers on layer 10, waypoint triggers and pickups that raycasts skip.
		Box("Track/Ground", new Vector3(0, -0.5f, 0), new Vector3(600, 1, 400), 0);
		// The odd indices 1, 3, 5 and 7 are the four corners. Each corner gets two layer-10 walls
		// pushed 25 units outward. Corner 1, at (100, 0, -50), gets WallX1 at (125, 1, -50) and
		// WallZ1 at (100, 1, -75).
		for (int i = 1; i < track.Length; i += 2) {
			Vector3 corner = track[i];
			Box("Track/WallX" + i, corner + new Vector3(Mathf.Sign(corner.x) * 25, 1, 0), new Vector3(10, 2, 20), 10);
			Box("Track/WallZ" + i, corner + new Vector3(0, 1, Mathf.Sign(corner.z) * 25), new Vector3(20, 2, 10), 10);
		}
		Box("Track/Infield", new Vector3(0, 1, 0), new Vector3(150, 2, 60), 10);
		Draw("Track/Arrows", "ArrowBase", "Arrows").gameObject.AddComponent<StreliceAnim>();
		Transform[] waypoints = new Transform[track.Length];
		for (int i = 0; i < track.Length; i++) {
			// Layer 2 is Unity's Ignore Raycast layer. The triggers are 30 wide and follow track
			// order, and that same order fills the waypoints array.
			Box("WaypointMaster/WP" + i, track[i], new Vector3(30, 6, 4), 2, true).gameObject.AddComponent<Waypoint>();
			waypoints[i] = At("WaypointMaster/WP" + i).transform;
		}
		Box("Track/Repair", new Vector3(50, 0.5f, 50), new Vector3(8, 2, 2), 2, true).gameObject.AddComponent<Powerups>().pupType = Powerups.powerupType.Repair;
		Box("Track/Nitro", new Vector3(-50, 0.5f, 50), new Vector3(8, 2, 2), 2, true).gameObject.AddComponent<Powerups>().pupType = Powerups.powerupType.Nitro;
		At("tireSmoke").AddComponent<ParticleSystem>();
		At("collisionSparks").AddComponent<ParticleSystem>();
		At("DummyHelper");

		// The grid lies behind the first waypoint, facing along the track's direction.
		int opponents = (int)info[4];
		MCar[] players = new MCar[opponents + 1];
		float dir = reversed ? -1 : 1;
		for (int i = 0; i <= opponents; i++)
			players[i] = Car(i == 0 ? "PlayerCar" : "Opponent" + i, new Vector3(dir * (-10 - 5 * i), 0.5f, -50 + (i % 2 == 0 ? -3 : 3)), reversed ? 270 : 90, i == 0);

		// Returns the object that the waypoint loop already made, since the cache was not cleared
		// in between.
		GameObject master = At("WaypointMaster");
		master.tag = "WaypointMaster";
		RaceData race = master.AddComponent<RaceData>();
		race.raceType = type;
		race.numberOfLaps = (int)info[2];
		// Other race types leave raceTime at RaceData's default value.
		if (type == RaceData.RaceType.TimeTrial) race.raceTime = (float)info[3];
		race.reversed = reversed;
		race.waypoints = waypoints;
		race.players = players;

		// The player count decides how many rows the end-race table gets.
		InGameGui(type, players.Length);

		CameraFollowAlt follow = At("CameraRig").AddComponent<CameraFollowAlt>();
		follow.cameraView = CameraFollowAlt.camType.Behind;
		At("CameraRig/CameraObj", 0, 3, -8).AddComponent<Camera>();
		At("CameraRig/CameraObj").tag = "MainCamera";
		HandHoldCameraFX fx = At("CameraRig/CameraObj").AddComponent<HandHoldCameraFX>();
		fx.drunkRotation = new Vector3(1, 1, 0.5f);
		fx.drunkPosition = new Vector3(0.05f, 0.05f, 0);

		At("TouchScript").AddComponent<TouchManager>();
		At("TouchScript").AddComponent<AdjustDPI>();
	}

	static MCar Car(string name, Vector3 position, float yaw, bool player) {
		GameObject car = At(name, position.x, position.y, position.z);
		car.transform.eulerAngles = new Vector3(0, yaw, 0);
		car.AddComponent<Rigidbody>().mass = 3;
		BoxCollider body = car.AddComponent<BoxCollider>();
		body.center = new Vector3(0, 0.5f, 0);
		body.size = new Vector3(1.8f, 0.6f, 4);
		car.AddComponent<AudioSource>();
		Mesh mesh = new Mesh { name = "CarBody" };
		List<Vector3> vertices = new List<Vector3>();
		// Builds the eight corners of a box from the bits of i: x is ±0.9, y is 0.2 or 0.8, and z
		// is ±2. For i = 5 this gives (0.9, 0.2, 2). The box matches the collider's 1.8 by 0.6 by
		// 4 extent centred at y 0.5.
		for (int i = 0; i < 8; i++) vertices.Add(new Vector3(i % 2 * 1.8f - 0.9f, i / 2 % 2 * 0.6f + 0.2f, i / 4 * 4 - 2f));
		mesh.vertices = vertices.ToArray();
		// One colour per vertex, eight in total, to match the vertex count.
		mesh.colors = new[] { Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white };
		// Called after the vertices are set so the bounds cover all of them.
		mesh.RecalculateBounds();
		At(name + "/CarGraphics").AddComponent<MeshFilter>().sharedMesh = mesh;
		Draw(name + "/CarGraphics", "Paint", "Glass", "Decal");

		MCar m = car.AddComponent<MCar>();
		car.AddComponent<PlayerData>();
		m.is_player = player;
		string[] corners = { "FL", "FR", "RL", "RR" };
		Transform[] wheels = new Transform[4];
		for (int i = 0; i < 4; i++) {
			// Even i puts the wheel on the left (x -0.8) and i < 2 puts it at the front (z 1.4).
			// So the order is FL, FR, RL, RR, which the assignments below depend on.
			GameObject w = At(name + "/Wheel" + corners[i], i % 2 == 0 ? -0.8f : 0.8f, 0.2f, i < 2 ? 1.4f : -1.4f);
			At(name + "/Wheel" + corners[i] + "/Graphics");
			MWheel mw = w.AddComponent<MWheel>();
			mw.wheelRadius = 0.4f;
			mw.suspensionRange = 0.4f;
			mw.suspensionForce = 120;
			mw.compressionFrictionFactor = 0.5f;
			mw.sidewaysSlipVelocity = 10;
			mw.sidewaysSlipForce = 200;
			mw.sidewaysSlipFriction = 40;
			mw.frictionSmoothing = 0.1f;
			wheels[i] = w.transform;
		}
		m.wheelFL = wheels[0];
		m.wheelFR = wheels[1];
		m.wheelRL = wheels[2];
		m.wheelRR = wheels[3];
		m.frontWheelSteering = true;
		m.rearWheelDrive = true;
		m.minSteeringAngle = 4;
		m.maxSteeringAngle = 30;
		m.highSpeed = 30;
		m.maxAcceleration = 25;
		m.maxMotorSpeed = 40;
		m.minTorque = 30;
		m.maxTorque = 120;
		m.centerOfMass = new Vector3(0, -0.4f, 0);
		// These clips come from the cache, so every car shares the same instances.
		m.engineIdle = Clip("engineIdle");
		m.engineAccSp1 = Clip("engineAcc1", 1.5f);
		m.engineAccSp2 = Clip("engineAcc2", 1.5f);
		m.engineAccSp3 = Clip("engineAcc3", 1.5f);
		m.engineDeAcc = Clip("engineDeAcc");
		m.engineStart = Clip("engineStart", 1.5f);
		CarCrashSnd snd = At(name + "/CarSounds").AddComponent<CarCrashSnd>();
		snd.crashSndLO = Clip("crashLow", 0.8f);
		snd.crashSndHI = Clip("crashHigh", 0.8f);
		snd.Skid = Clip("skid", 0.5f);
		snd.nitroSnd = Clip("nitro", 2);
		snd.nitroStop = Clip("nitroStop", 0.5f);
		At(name + "/NitroFlameL");
		At(name + "/NitroFlameR");
		Lights(name + "/Lights");
		return m;
	}

	/// <summary>Five light sets, all off, each with stop and reverse lamps that flare.</summary>
	static void Lights(string path) {
		for (int i = 1; i <= 5; i++) {
			string set = path + "/LightsCar" + i;
			foreach (string lamp in new[] { "StopLightL", "StopLightR", "ReverseLightL", "ReverseLightR" }) {
				// A lamp whose name ends in L goes to x -0.6, and the others go to x 0.6, at the
				// rear (z -2).
				At(set + "/" + lamp, lamp.EndsWith("L") ? -0.6f : 0.6f, 0.6f, -2).AddComponent<LensFlareLight>();
				At(set + "/" + lamp).AddComponent<Light>();
				Draw(set + "/" + lamp + "/flareObj", "Flare");
				At(set + "/" + lamp + "/Sphere");
				At(set + "/" + lamp).SetActive(false);
			}
			At(set).SetActive(false);
		}
	}

	static void InGameGui(RaceData.RaceType type, int players) {
		// Begin is not called here. This runs inside Race, whose path cache it shares.
		GameObject root = At("_InGameGUI");
		root.AddComponent<AudioSource>();
		inGameGui gui = root.AddComponent<inGameGui>();
		gui.sndCountdown = Clip("countdown", 3.5f);
		gui.sndNotification = Clip("notification", 0.5f);
		gui.sndWiner = Clip("winner", 2);
		gui.sndLooser = Clip("looser", 2);
		gui.sndPickupNitro = Clip("pickupNitro", 0.6f);
		gui.sndPickupRepair = Clip("pickupRepair", 0.6f);
		Camera guiCam = At("_InGameGUI/Camera").AddComponent<Camera>();
		guiCam.orthographic = true;
		// NGUI's UIRoot: one unit a pixel.
		guiCam.orthographicSize = Screen.height / 2f;
		string a = "_InGameGUI/Camera/Anchor/";
		// The chained assignment gives both fields the same transform.
		gui.predRaceHolder = gui._predraceScreen = At(a + "PredRace").transform;
		Label(a + "PredRace/RaceInfo", "");
		At(a + "PredRace/flash").AddComponent<UISprite>();
		gui.gameGuiHolder = gui._inGameGUI = At(a + "InGame", 0, 0, -1).transform;
		gui.lblTime = Label(a + "InGame/lblTime", "").transform;
		gui.lblLapTime = Label(a + "InGame/lblLapTime", "").transform;
		gui.lblBest = Label(a + "InGame/lblBest", "").transform;
		gui.lblDamage = Label(a + "InGame/lblDamage", "").transform;
		gui.lblPlayerLap = Label(a + "InGame/lblPlayerLap", "").transform;
		gui.lblNitro = Label(a + "InGame/lblNitro", "").transform;
		gui.lblPos = Label(a + "InGame/Place/lblPos", "").transform;
		gui.lblPosSuf = Label(a + "InGame/Place/lblPosSuf", "").transform;
		gui.lblPosTotal = Label(a + "InGame/Place/lblPosTotal", "").transform;
		gui.lblPlayerTime = Label(a + "InGame/Time/lblPlayerTime", "").transform;
		gui.nitroBar = At(a + "InGame/nitroBar").transform;
		At(a + "Countdown").AddComponent<Animation>();
		At(a + "Notification/Notif").AddComponent<Animation>();
		Label(a + "Notification/Notif/Label", "");
		Label(a + "BadNews/LabelSmall", "");
		Label(a + "BadNews/Label", "");
		Label(a + "GoodNews/Label", "");
		At(a + "EndRacePanel", 0, 0, -1).AddComponent<EndRaceTable>();
		// One table row per car: 5 for a race with four opponents, and 1 for a time trial.
		for (int i = 1; i <= players; i++) {
			At(a + "EndRacePanel/racer" + i + "/ico").AddComponent<UISprite>();
			Label(a + "EndRacePanel/racer" + i + "/lbl_time", "--:--:--");
			Label(a + "EndRacePanel/racer" + i + "/lbl_bestlap", "--:--:--");
		}
		Button<inGameButtonActions>(a + "EndRacePanel/btnNext").action = inGameButtonActions.carMenu.NextRace;
		Button<inGameButtonActions>(a + "EndRacePanel/btnRestart").action = inGameButtonActions.carMenu.RestertRace;
		Button<inGameButtonActions>(a + "EndRacePanel/btnMain").action = inGameButtonActions.carMenu.BackToMain;
		At(a + "EndRacePanel/notFirst");
		At(a + "EndRacePanel/plHighlight");
		gui._inGameMenu = At(a + "PauseMenu", 0, 0, -1).transform;
		Button<inGameButtonActions>(a + "PauseMenu/btnResume").action = inGameButtonActions.carMenu.Resume;
		Button<inGameButtonActions>(a + "PauseMenu/btnRestart").action = inGameButtonActions.carMenu.RestertRace;
		Button<inGameButtonActions>(a + "PauseMenu/btnMain").action = inGameButtonActions.carMenu.BackToMain;
		Button<inGameButtonActions>(a + "PauseMenu/btnSound", "").action = inGameButtonActions.carMenu.soundToggle;
		Button<inGameButtonActions>(a + "PauseMenu/btnWalkthrough").action = inGameButtonActions.carMenu.Walkthrough;
		At(a + "NitroFx/lines").AddComponent<NitroLines>();
		// Makes one touch button per enum value, named "btn" followed by the value's name.
		foreach (ButtonTouchUI.Type t in System.Enum.GetValues(typeof(ButtonTouchUI.Type)))
			At(a + "Touch/btn" + t).AddComponent<ButtonTouchUI>().buttonType = t;

		gpsMinimap gps = At(a + "InGame/Minimap").AddComponent<gpsMinimap>();
		Draw(a + "InGame/Minimap/circle", "MinimapTrack");
		// Four opponent markers are made whatever the number of opponents.
		for (int i = 1; i <= 4; i++) Draw(a + "InGame/Minimap/ai" + i, "Opponent");
		gui._gps = gps;
		cameraGuiAllign allign = At(a + "InGame/Speedo", 0, -100, 500).AddComponent<cameraGuiAllign>();
		allign.doHorisontal = true;
		allign.horisontal = 0.8f;
		gui._spdMeter = At(a + "InGame/Speedo/needle").AddComponent<spdMeter>();
		UIViewport view = At("MinimapCam").AddComponent<UIViewport>();
		view.sourceCamera = At("_InGameGUI/Camera").GetComponent<Camera>();
		// The viewport corners are 60 units either side of the minimap's centre.
		view.topLeft = At(a + "InGame/Minimap/TL", -60, 60, 1).transform;
		view.bottomRight = At(a + "InGame/Minimap/BR", 60, -60, 1).transform;
		// The camera is moved after its children exist. They hold local positions, so they move
		// with it.
		At("_InGameGUI/Camera").transform.localPosition = new Vector3(0, 0, -10);
	}

	static void WinScreen() {
		Begin();
		At("WinCar").AddComponent<CarWinScreen>();
		Draw("WinCar/CarGraphics", "Paint", "Glass", "Decal");
		Lights("WinCar/Lights");
		At("WinCamera", 0, 2, -8).AddComponent<Camera>();
		At("WinCamera").tag = "MainCamera";
		At("WinCamera").AddComponent<HandHoldCameraFX>();
		// The win screen has one button, and it leads back to the main menu.
		Button<inGameButtonActions>("UIRoot/Camera/Anchor/btnMain").action = inGameButtonActions.carMenu.BackToMain;
	}
}
