/*
 * In-race menu buttons. Each instance's action resumes from pause, restarts, returns to the main
 * menu, starts the next race, opens an external page, or toggles sound. The sound button's label
 * shows "Sound: ON" or "Sound: OFF" from Globals.soundEnabled.
 */
using UnityEngine;

public class inGameButtonActions : MonoBehaviour {
	public carMenu action;
	
	private const string WALKTHROUGH_URL = "http://youtu.be/BSlb1rkoa04";
	
	// Use this for initialization
	void Start () {
		if(action == carMenu.soundToggle)
		{
			if(Globals.soundEnabled)
			{
				transform.FindChild("Label").GetComponent<UILabel>().text="Sound: ON";
			}
			else
			{
				transform.FindChild("Label").GetComponent<UILabel>().text="Sound: OFF";
			}
		}
	}
	
	void OnClick() {
		switch (action)
		{
			case carMenu.Resume:
				Globals.unpause(false);
				break;
			case carMenu.RestertRace:
				// The interstitial flag is set before the restart begins.
				AdInter.ShouldDisplayInterstitial = true;
				Globals.restartRace();
				break;
			case carMenu.BackToMain:
				BackToMain();
				break;
			case carMenu.NextRace:
				// The level is incremented before the LoadingScreen scene is requested.
				Globals.level++;
				Application.LoadLevel("LoadingScreen");
				break;
			case carMenu.Walkthrough:
				Application.OpenURL(WALKTHROUGH_URL);
				break;
			case carMenu.soundToggle:
				ToggleSound();
				break;
			default:
				break;
		}
	}
	
	private void BackToMain()
	{
		// The front-screen flag is set before loading, and unpause(true) is called after the load
		// request.
		Globals.loadingFrontScreen = true;
		Application.LoadLevel("LoadingScreen");
		Globals.unpause(true);
	}
	
	private void ToggleSound()
	{
		Globals.soundEnabled = !Globals.soundEnabled;
		if(Globals.soundEnabled)
		{
			transform.FindChild("Label").GetComponent<UILabel>().text="Sound: ON";
		}
		else
		{
			transform.FindChild("Label").GetComponent<UILabel>().text="Sound: OFF";
		}
	}
	
	public enum carMenu
	{
		none,
		Resume,
		RestertRace,
		BackToMain,
		NextRace,
		soundToggle,
		Walkthrough
	}
}
