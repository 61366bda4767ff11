/*
 * Static state shared across scenes: the chosen player materials, race flags, level number, master
 * volume, race info text, and references to the in-game GUI and main camera. resetValues clears
 * the race flags and undoes slow motion, and each restart or start path calls it before loading a
 * scene. End-of-race and message panels are shown by moving named GUI objects to a z of 1026, and
 * the InGame and Notification panels are hidden by moving them to -1. getRacePathTex picks the
 * minimap texture for the current level.
 */
using UnityEngine;

public static class Globals {
	
	// decals and player color materials
	public static Material[] playerColors;
	public static Material[] playerDecals;
			
	public static int chosenColor;
	public static int chosenModel;
	
	/// <summary>
	/// Only a flag: pause changes no time scale, so code that should stop must check paused().
	/// </summary>
	private static bool ispaused = false;
	public static bool raceIsOn = false;
	public static bool playerFinished = false;
	
	// lap count
	public static int numberOfLaps = 2;
	public static int numberOfPlayers;
	public static bool introCameraView = true;
	public static bool soundEnabled = true;	
	
	// static ref
	public static int lastFinished = 0;
	public static inGameGui _inGameGui;
	public static Transform mainCamera;
	
	public static bool slomo = false;
	
	public static int level = 1;
	
	public static bool loadingFrontScreen = true;
	
	private static float masterVolume = 1.0f;
	
	public static RaceData _raceData;
	
	public static string raceInfo = "";
	
	public static void setVolume(float volume)
	{
		masterVolume = volume;
	}
	
	public static bool getMuted()
	{
		// Muted only at exactly 0, so any small volume counts as unmuted.
		return masterVolume == 0.0f;
	}
	
	public static float getVolume()
	{
		return masterVolume;
	}
	
	public static void pause()
	{
		ispaused = true;
	}
	
	/// <summary>
	/// Without forceUnpause, slow motion stays in effect; resetValues always passes true.
	/// </summary>
	public static void unpause(bool forceUnpause = false)
	{
		ispaused = false;
			
		// slow motion fix
		if (forceUnpause) {
			Time.timeScale = 1;
			slomo = false;
		}
	}
		
	public static bool paused()
	{
		return ispaused;
	}
	
	// gentleman, start your engines
	public static void startRace()
	{
		raceIsOn = true;
	}
	
	public static void restartRace()
	{
		resetValues();	
		
		// Reloads the current scene after the flags are cleared, so it starts from the intro
		// camera view.
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public static void resetValues()
	{	
		raceIsOn = playerFinished = false;
		lastFinished = 0;
		introCameraView = true;
		
		Globals.unpause(true);
	}
	
	public static void playerFinishedRace()
	{
		playerFinished = true;
		// Requires objects named WaypointMaster and _InGameGUI in the scene; a missing one ends in
		// a NullReferenceException.
		RaceData raceData = GameObject.Find("WaypointMaster").GetComponent<RaceData>();
		GameObject igGUI = GameObject.Find("_InGameGUI");
		
		// a race shows the end race panel instead of a message
		if (raceData.raceType == RaceData.RaceType.Race)
		{	
			igGUI.transform.Find("Camera/Anchor/InGame").localPosition = new Vector3(0,0,-1);
			igGUI.transform.Find("Camera/Anchor/EndRacePanel").localPosition = new Vector3(200,150,1026);
			
			return;
		}
			
		// Every race type other than Race gets the "Well done!" message; only TimeTrial also moves
		// its Time label forward by 1026.
		displayGoodNewsMessage("Well done!", true);
			
		// additional time display for timetrial
		if (raceData.raceType == RaceData.RaceType.TimeTrial)
		{			
			GameObject.Find("_InGameGUI/Camera/Anchor/InGame/Time").transform.localPosition
			+= new Vector3(0,0,1026);
		}
	}
	
	public static void StartRace()
	{
		resetValues();	
		
		Application.LoadLevel("LoadingScreen");
	}
	
	public static void displayBadNewsMessage(string frs, string msg, bool hideUI = true)
	{
		GameObject.Find("_InGameGUI/Camera/Anchor/BadNews").transform.localPosition = new Vector3(0,0,1026);
		GameObject.Find("_InGameGUI/Camera/Anchor/Notification").transform.localPosition = new Vector3(0,0,-1);
		
		GameObject.Find("_InGameGUI/Camera/Anchor/BadNews/LabelSmall").GetComponent<UILabel>().text = frs;
		GameObject.Find("_InGameGUI/Camera/Anchor/BadNews/Label").GetComponent<UILabel>().text = msg;
		
		if (hideUI)
			GameObject.Find("_InGameGUI/Camera/Anchor/InGame").transform.localPosition = new Vector3(0,0,-1);

		// Needs _inGameGui to be assigned before a bad-news message is shown with sound on.
		if (soundEnabled)
			_inGameGui.playSFX(inGameGui.sfxEnum.lostrace);
	}
	
	public static void displayGoodNewsMessage(string msg, bool hideUI = true)
	{
		GameObject.Find("_InGameGUI/Camera/Anchor/GoodNews").transform.localPosition = new Vector3(0,0,1026);
		GameObject.Find("_InGameGUI/Camera/Anchor/Notification").transform.localPosition = new Vector3(0,0,-1);
		
		GameObject.Find("_InGameGUI/Camera/Anchor/GoodNews/Label").GetComponent<UILabel>().text = msg;
		
		if (hideUI)
			GameObject.Find("_InGameGUI/Camera/Anchor/InGame").transform.localPosition = new Vector3(0,0,-1);
	}
	
	public static Texture getRacePathTex()
	{
		string texName = "minimapNoPath";
		
		// While the front screen is loading, every level gets minimapNoPath; levels 1 to 8 map to
		// track textures and any other level to no path.
		if (!loadingFrontScreen) {
			switch (level) {
			case 1:
				// day 2
				texName = "minimapTrack2";
				break;
			case 2:
				// rainy 1
				texName = "minimapTrack1";
				break;
			case 3:
				// sunset 4
				texName = "minimapTrack4";
				break;
			case 4:
				// foggy 3
				texName = "minimapTrack3";
				break;
			case 5:
				// rainy 1
				texName = "minimapTrack1";
				break;
			case 6:
				// day 3
				texName = "minimapTrack3";
				break;
			case 7:
				// sunset 4
				texName = "minimapTrack4";
				break;
			case 8:
				// foggy 2
				texName = "minimapTrack2";
				break;
			default:
				texName = "minimapNoPath";
				break;
			}
		}
		
		// Resources.Load gives null when no asset has this name, and the cast gives null when the
		// asset is not a Texture.
		return (Resources.Load(texName) as Texture);
	}
}
