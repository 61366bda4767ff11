/*
 * Covers the loading screen between the front screen and the scenes it loads. It checks the race
 * info and minimap shown while loading, the delay before the next scene, the front-screen path
 * that hides the info, and the win scene after the last level.
 */
using UnityEngine;
using Xunit;

public class LoadingTests {
	const string Info = "UICam/Camera/Anchor/PredRace/";

	[Fact]
	public void LoadingScreenShowsTheRaceAndLoadsItAfterAFifthOfASecond() {
		Game g = new Game();
		Globals.level = 2;
		// Continuing from level 2 first shows scene 1 with knockout race info and a 256-wide track
		// minimap. Scene 1 is still showing after 11 frames, and scene 3 is loaded by 16.
		g.Run("frames 1", "click UIRoot/Camera/Anchor/Panel/choosing/btnStartRace", "click UIRoot/Camera/Anchor/Panel/newOrContinue/btnContinue", "frames 2");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("TYPE:[-] Knockout", Game.Text(Info + "RaceInfo"));
		Assert.Equal("minimapTrack1", Game.Get<Renderer>(Info + "map").material.mainTexture.name);
		Assert.Equal(256, Game.Get<Renderer>(Info + "map").material.mainTexture.width);
		g.Run("frames 9");
		Assert.Equal(1, Application.loadedLevel);
		g.Run("frames 5");
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(Globals.raceInfo, Game.Text("_InGameGUI/Camera/Anchor/PredRace/RaceInfo"));
	}

	[Fact]
	public void LoadingTheFrontScreenHidesTheRaceInfo() {
		Game g = new Game();
		g.Run("frames 1");
		// With loadingFrontScreen set, the info background moves to x -1000 and the minimap shows
		// no path. Scene 0 then loads and the flag is cleared.
		Globals.loadingFrontScreen = true;
		Application.LoadLevel("LoadingScreen");
		g.Run("frames 2");
		Assert.Equal(-1000, GameObject.Find(Info + "infoBG").transform.localPosition.x);
		Assert.Equal("minimapNoPath", Game.Get<Renderer>(Info + "map").material.mainTexture.name);
		g.Run("frames 15");
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(Globals.loadingFrontScreen);
	}

	[Fact]
	public void AfterTheLastLevelTheWinScreenShowsTheChosenCar() {
		Game g = new Game();
		g.Run("frames 1", "click UIRoot/Camera/Anchor/Panel/choosing/btnNextColor", "click UIRoot/Camera/Anchor/Panel/choosing/btnPrevCar");
		// Level 9 leads to scene 10, which shows the chosen colour, decal and lights on the
		// winning car and resets the level to 1.
		Globals.level = 9;
		Application.LoadLevel("LoadingScreen");
		g.Run("frames 20");
		Assert.Equal(10, Application.loadedLevel);
		Assert.Equal(new[] { "Blue", "Glass", "Decal4" }, System.Array.ConvertAll(Game.Get<Renderer>("WinCar/CarGraphics").materials, m => m.name));
		Assert.True(Game.Get<LensFlareLight>("WinCar/Lights/LightsCar4/ReverseLightR").autoOff);
		Assert.Null(GameObject.Find("WinCar/Lights/LightsCar1"));
		Assert.Equal(1, Globals.level);
	}
}
