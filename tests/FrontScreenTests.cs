/*
 * Exercises the front screen of a freshly booted Game: car and colour choice, the choice between a
 * new race and continuing, the showroom camera and menu animation, label translation, the store
 * buttons and the 3D text menu. Panel buttons are clicked by path with the host's click command,
 * and text menu items are sent OnMouseEnter, OnMouseExit and OnMouseDown. Results are read from
 * renderer materials, label text, Globals and the host output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FrontScreenTests {
	/// <summary>
	/// Common path prefix of the panel's buttons.
	/// </summary>
	const string Menu = "UIRoot/Camera/Anchor/Panel/";

	[Fact]
	public void CarChoiceCyclesColourAndDecalAndSwitchesTheLights() {
		Game g = new Game();
		// Next car followed by previous colour gives Black with Decal1 and car 1's lights. Going
		// back a car and forward a colour gives Red with Decal5.
		g.Run("frames 1", "click " + Menu + "choosing/btnNextCar", "click " + Menu + "choosing/btnPrevColor", "frames 1");
		Assert.Equal(new[] { "Black", "Decal1" }, Game.Get<Renderer>("CarBody").materials.Select(m => m.name));
		Assert.NotNull(GameObject.Find("FrontScreenGuiCamera/CarLights/LightsCar1"));
		Assert.Null(GameObject.Find("FrontScreenGuiCamera/CarLights/LightsCar5"));
		g.Run("click " + Menu + "choosing/btnPrevCar", "click " + Menu + "choosing/btnNextColor");
		Assert.Equal(new[] { "Red", "Decal5" }, Game.Get<Renderer>("CarBody").materials.Select(m => m.name));
	}

	[Fact]
	public void StartRaceOffersNewOrContinueAfterTheFirstLevel() {
		Game g = new Game();
		// When the saved level is past the first, Start Race stays on scene 0, shows an
		// interstitial and moves the new-or-continue panel to the origin. With level 3, Continue
		// loads scene 4 and New loads scene 2.
		Globals.level = 3;
		g.Run("frames 1", "click " + Menu + "choosing/btnStartRace", "frames 1");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Contains("[log] AdmobAdListener - OnPresentScreenInterstitial() Fired.", g.Output);
		Assert.Equal(Vector3.zero.ToString(), GameObject.Find(Menu + "newOrContinue").transform.localPosition.ToString());
		g.Run("click " + Menu + "newOrContinue/btnContinue", "frames 30");
		Assert.Equal(4, Application.loadedLevel);

		g = new Game();
		Globals.level = 3;
		g.Run("frames 1", "click " + Menu + "choosing/btnStartRace", "click " + Menu + "newOrContinue/btnNew", "frames 30");
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void ShowroomSpinsAndTheMenuAnimationStops() {
		Game g = new Game();
		Transform cam = GameObject.Find("FrontScreenCamera/Main Camera").transform;
		Vector3 start = cam.position;
		// At 60 frames the menu animation is still playing, and by 120 it has stopped. The camera
		// moves while keeping its distance from the world origin, so it travels on a sphere around
		// it.
		g.Run("frames 60");
		Assert.True(Game.Get<Animation>("Menus").isPlaying);
		g.Run("frames 60");
		Assert.False(Game.Get<Animation>("Menus").isPlaying);
		Assert.Equal(start.magnitude, cam.position.magnitude, 3);
		Assert.True(Vector3.Distance(start, cam.position) > 0.1f);
		Assert.Equal(cam, Globals.mainCamera);
		Assert.Equal(20, GameObject.Find("FrontScreenGuiCamera").transform.eulerAngles.y, 0);
		Assert.NotEqual(0, GameObject.Find("FrontScreenGuiCamera/WheelFL").transform.localEulerAngles.x, 0);
	}

	[Fact]
	public void LabelsAreTranslatedUpdatedAndCleaned() {
		Game g = new Game();
		g.Run("click UIRoot/Labels UpdateTranslations");
		Assert.Equal("Choose your car", Game.Text(Menu + "choosing/lblTitle"));
		LabelHolder holder = Game.Get<LabelHolder>("UIRoot/Labels");
		UILabel extra = Game.Get<UILabel>(Menu + "choosing/btnStartRace/Label");
		// A key with no translation shows the key itself. Adding a label with false leaves its
		// text unchanged.
		holder.AddLabel(new LabelTranslationDetails("no.such.key", extra));
		Assert.Equal("no.such.key", extra.text);
		holder.AddLabel(new LabelTranslationDetails("menu.start", extra), false);
		Assert.Equal("no.such.key", extra.text);
		// After the first entry is marked inactive, cleaning leaves exactly these three keys.
		holder.Labels[0].Active = false;
		holder.CleanTranslations();
		Assert.Equal(new[] { "menu.start", "no.such.key", "menu.start" }, holder.Labels.Select(l => l.Key));
		// EmptyList leaves the saved reference with three entries, so it gives the holder a new
		// list instead of clearing the shared one.
		StaticData.savedLabels = holder.Labels;
		holder.EmptyList();
		Assert.Empty(holder.Labels);
		Assert.Equal(3, StaticData.savedLabels.Count);
	}

	[Fact]
	public void StoreButtonsOpenTheirPages() {
		Game g = new Game();
		// Each store button logs one url line, in click order; the shop button opens the page for
		// Scenes.AndroidPackage.
		g.Run("click " + Menu + "stores/btnItunes", "click " + Menu + "stores/btnGooglePlay", "click " + Menu + "stores/btnShop OpenShop");
		Assert.Equal(new[] {
			"[url] https://itunes.apple.com/gb/app/YOUR_APP_NAME/idYOUR_APP_ID",
			"[url] https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID",
			"[url] https://play.google.com/store/apps/details?id=" + Scenes.AndroidPackage }, g.Output.Where(l => l.StartsWith("[url]")));
	}

	[Fact]
	public void TextMenuButtonsHighlightSwitchAndAct() {
		Game g = new Game();
		g.Run("frames 1");
		TextMesh sound = Game.Get<TextMesh>("Menus/soundToggle");
		Assert.Equal("Sound: On", sound.text);
		Assert.Equal("STARTRACE", Game.Get<TextMesh>("Menus/startrace").text);
		// Hovering turns the item yellow and plays the over sound once. Exiting restores white,
		// and a click turns sound off.
		g.Run("click Menus/soundToggle OnMouseEnter");
		Assert.Equal(Color.yellow, sound.color);
		Assert.Equal(new[] { "menuOver (one shot) vol 1.00" }, Game.Get<AudioSource>("Menus/soundToggle").Sounding());
		g.Run("click Menus/soundToggle OnMouseExit", "click Menus/soundToggle OnMouseDown");
		Assert.Equal(Color.white, sound.color);
		Assert.Equal("Sound: Off", sound.text);
		Assert.False(Globals.soundEnabled);
		g.Run("click Menus/newGame OnMouseDown");
		Assert.True(Game.Get<Animation>("Menus").isPlaying);
		Globals.pause();
		g.Run("click Menus/resume OnMouseDown");
		Assert.False(Globals.paused());
		// Each of these three items returns to scene 0; together with the boot load that makes
		// four FrontScreen3D loads. The sound setting is still off after the reloads.
		foreach (string action in new[] { "gotoPickScreen", "restart", "backToMain" })
			g.Run("frames 1", "click Menus/" + action + " OnMouseDown", "frames 1");
		Assert.Equal(4, g.Output.Count(l => l == "[level] FrontScreen3D (0)"));
		g.Run("frames 1");
		Assert.Equal("Sound: Off", Game.Get<TextMesh>("Menus/soundToggle").text);
		// nextrace moves the level from 1 to 2 and loads scene 3.
		g.Run("click Menus/nextrace OnMouseDown", "frames 30");
		Assert.Equal(2, Globals.level);
		Assert.Equal(3, Application.loadedLevel);

		g = new Game();
		// Starting a race and then quitting resets the level to 1 and asks the host to quit.
		Globals.level = 5;
		g.Run("frames 1", "click Menus/startrace OnMouseDown", "click Menus/quitGame OnMouseDown");
		Assert.Equal(1, Globals.level);
		Assert.True(Host.QuitRequested);
	}
}
