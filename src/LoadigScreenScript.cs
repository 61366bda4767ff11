/*
 * Drives the loading screen. Start sets the minimap texture, then takes one of two paths. If the
 * front screen is loading, it hides the race-info panel and loads the front screen after 0.2 s.
 * Otherwise it writes Globals.raceInfo for Globals.level, shows it, and loads that level's scene
 * after 0.2 s. Each load path calls Globals.resetValues after LoadLevel.
 */
using UnityEngine;
using System.Collections;

public class LoadigScreenScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// getRacePathTex reads loadingFrontScreen, so the front-screen load shows the no-path
		// minimap.
		GameObject.Find("UICam/Camera/Anchor/PredRace/map").renderer.material.mainTexture = Globals.getRacePathTex();
		
		// first: set race info on level load
		if (Globals.loadingFrontScreen) {
			HideRaceInfo();
			
			// because loading the front screen is too fast
			if (Globals.loadingFrontScreen)
				StartCoroutine("StartLoadingFrontScreen");		
		}	
		else {		
			// The info strings use NGUI color markup: [FFFFFF] turns text white and [-] restores
			// the previous color.
			switch(Globals.level) {
			case 1:
				// day 2
				Globals.raceInfo = "[FFFFFF]TYPE:[-] Race\n" +
								   "[FFFFFF]OPPONENTS:[-] 4\n" +
								   "[FFFFFF]LAPS:[-] 3\n" +
								   "[FFFFFF]LAP LENGTH:[-] 2682m\n" +
								   "[FFFFFF]WEATHER:[-] Clear";
				break;
			case 2:
				// rainy 1
				Globals.raceInfo = "[FFFFFF]TYPE:[-] Knockout\n" +
								   "[FFFFFF]OPPONENTS:[-] 3\n" +
								   "[FFFFFF]LAPS:[-] 3\n" +
								   "[FFFFFF]LAP LENGTH:[-] 2025m\n" +
								   "[FFFFFF]WEATHER:[-] Rain";
				break;
			case 3:
				// sunset 4
				Globals.raceInfo = "[FFFFFF]TYPE:[-] Time Trial\n" +
								   "[FFFFFF]TIME:[-] 4:00\n" +
								   "[FFFFFF]LAPS:[-] 3\n" +
								   "[FFFFFF]LAP LENGTH:[-] 4061m\n" +
								   "[FFFFFF]WEATHER:[-] Sunset";
				break;
			case 4:
				// foggy 3
				Globals.raceInfo = "[FFFFFF]TYPE:[-] Race\n" +
								   "[FFFFFF]OPPONENTS:[-] 4\n" +
								   "[FFFFFF]LAPS:[-] 3\n" +
								   "[FFFFFF]LAP LENGTH:[-] 3225m\n" +
								   "[FFFFFF]WEATHER:[-] Fog";
				break;
			case 5:
				// rainy 5
				Globals.raceInfo = "[FFFFFF]TYPE:[-] Time Trial\n" +
								   "[FFFFFF]TIME:[-] 2:25\n" +
								   "[FFFFFF]LAPS:[-] 4\n" +
								   "[FFFFFF]LAP LENGTH:[-] 2025m\n" +
								   "[FFFFFF]WEATHER:[-] Rain";
				break;
			case 6:
				// day 3
				Globals.raceInfo = "[FFFFFF]TYPE:[-] Knockout\n" +
								   "[FFFFFF]OPPONENTS:[-] 3\n" +
								   "[FFFFFF]LAPS:[-] 3\n" +
								   "[FFFFFF]LAP LENGTH:[-] 3225m\n" +
								   "[FFFFFF]WEATHER:[-] Clear";
				break;
			case 7:
				// sunset 4
				Globals.raceInfo = "[FFFFFF]TYPE:[-] Race\n" +
								   "[FFFFFF]OPPONENTS:[-] 4\n" +
								   "[FFFFFF]LAPS:[-] 3\n" +
								   "[FFFFFF]LAP LENGTH:[-] 4061m\n" +
								   "[FFFFFF]WEATHER:[-] Sunset";
				break;
			case 8:
				// foggy 2
				Globals.raceInfo = "[FFFFFF]TYPE:[-] Knockout\n" +
								   "[FFFFFF]OPPONENTS:[-] 3\n" +
								   "[FFFFFF]LAPS:[-] 3\n" +
								   "[FFFFFF]LAP LENGTH:[-] 2682m\n" +
								   "[FFFFFF]WEATHER:[-] Fog";
				break;
			default:
				
				// Here raceInfo is left as it was and is still written to the label, which has
				// been moved off screen.
				HideRaceInfo();
				break;
			}
	
			// set LabelInfo
			GameObject.Find("UICam/Camera/Anchor/PredRace/RaceInfo").
				GetComponent<UILabel>().text = Globals.raceInfo;
			
			// because loading is too fast
			StartCoroutine("StartLoadingLevel");
		}
	}
	
	void HideRaceInfo()
	{
			// An x of -1000 puts the panel outside the view; the info and infoBG panels are moved
			// the same way.
			GameObject.Find("UICam/Camera/Anchor/PredRace/RaceInfo").transform.localPosition 	
				= new Vector3(-1000,0,0);
	
			GameObject.Find("UICam/Camera/Anchor/PredRace/info").transform.localPosition 	
				= new Vector3(-1000,0,0);
			
			GameObject.Find("UICam/Camera/Anchor/PredRace/infoBG").transform.localPosition 	
				= new Vector3(-1000,0,0);
	}	
	
	IEnumerator StartLoadingLevel()
	{
			// The short wait keeps the loading screen visible before the scene switch.
			yield return new WaitForSeconds(0.2f); 
			
			switch(Globals.level) {
			case 1:
				// day 2
				Application.LoadLevel("r01_Race_day_02_race Input");
				Globals.resetValues();
				break;
			case 2:
				// rainy 1
				Application.LoadLevel("r02_Race_rain_01_knockout");
				Globals.resetValues();
				break;
			case 3:
				// sunset 4
				Application.LoadLevel("r03_Race_sunset_04r_time");
				Globals.resetValues();
				break;
			case 4:
				// foggy 3
				Application.LoadLevel("r04_Race_fog_03_race");
				Globals.resetValues();
				break;
			case 5:
				// rainy 5
				Application.LoadLevel("r05_Race_rain_01r_time");
				Globals.resetValues();
				break;
			case 6:
				// day 3
				Application.LoadLevel("r06_Race_day_03r_knockout");
				Globals.resetValues();
				break;
			case 7:
				// sunset 4
				Application.LoadLevel("r07_Race_sunset_04_race");
				Globals.resetValues();
				break;
			case 8:
				// foggy 2
				Application.LoadLevel("r08_Race_fog_02r_knockout");
				Globals.resetValues();
				break;
			// Level 9 follows the eighth race and loads the win screen, which sets the level back
			// to 1.
			case 9:
				// final boss!
				Application.LoadLevel("WinscreenSR2");
				Globals.resetValues();
				break;
			default:
				// Any other level number returns to the front-screen scene.
				Application.LoadLevel("FrontScreen3D2");
				Globals.resetValues();
				break;
			}
	}
	
	IEnumerator StartLoadingFrontScreen()
	{
		yield return new WaitForSeconds(0.2f); 
			
		// Cleared here so later loading screens take the race path.
		Globals.loadingFrontScreen = false;
		Application.LoadLevel("FrontScreen3D");
		Globals.resetValues();
	}
}
