/*
 * Drives the in-house ad component and the interstitial ads through the Game harness, and each
 * test boots a fresh Game so static state starts over. The ad component is looked up by its scene
 * path, its private URL builder is called by reflection, and its private fields are read or
 * rewritten by reflection. Tests wait on readiness with Until, then run GUI commands and frames,
 * and check the host's draw list and output lines. The last test counts interstitial listener
 * messages across race start, level changes and restart.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MELRATEC.Data;
using MELRATEC.Enums;
using UnityEngine;
using Xunit;

public class AdTests {
	/// <summary>
	/// Resolved on every access rather than cached, so it always finds the component in the scene
	/// of the most recent Game.
	/// </summary>
	static IAS Ias {
		get { return Game.Get<IAS>("IAS"); }
	}

	/// <summary>
	/// Calls the private GetUrl with the square size and the given format and HD flag; the
	/// feed-address test checks the result against m_baseUrl.
	/// </summary>
	static string Url(FileExtension format, bool hd) {
		return (string)typeof(IAS).GetMethod("GetUrl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Ias, new object[] { format, AdSize.Square, hd });
	}

	[Fact]
	public void InHouseAdIsFetchedShownAsAButtonAndOpensItsPage() {
		Game g = new Game();
		g.Until(() => Ias.IsReady("1"));
		g.Run("frames 1");
		// Before any click the ad is drawn only as a 300x250 button, with no texture drawn yet.
		Assert.Contains(Host.DrawList, d => d.StartsWith("Button \"Ad\"") && d.EndsWith("square.png 300x250"));
		Assert.DoesNotContain(Host.DrawList, d => d.StartsWith("Texture "));
		// Clicking the button opens the app page. Show then draws the texture at the origin, and
		// Hide removes it again.
		g.Run("gui Ad", "frames 1", "gui Show", "frames 2");
		Assert.Contains("[url] https://play.google.com/store/apps/details?id=com.example.puzzle", g.Output);
		Assert.Contains("[log] Ad shown", g.Output);
		Assert.Contains(Host.DrawList, d => d.StartsWith("Texture ") && d.Contains("300x250 at (x:0.00, y:0.00, width:300.00"));
		g.Run("gui Hide", "frames 2");
		Assert.Contains("[log] Ad hidden", g.Output);
		Assert.DoesNotContain(Host.DrawList, d => d.StartsWith("Texture "));
		// Refresh loads another ad; the wait ends once the loaded texture is 50 pixels high.
		g.Run("gui Refresh", "frames 1");
		g.Until(() => Ias.LoadedAdTexture.height == 50);

		// During a race the ad button is not drawn. Once a texture at least 250 high is back,
		// pausing with Escape brings the button back.
		g.StartRace();
		g.Run("frames 1");
		Assert.DoesNotContain(Host.DrawList, d => d.StartsWith("Button \"Ad\""));
		g.Until(() => Ias.LoadedAdTexture.height >= 250);
		g.Run("frames 1 Escape", "frames 1");
		Assert.Contains(Host.DrawList, d => d.StartsWith("Button \"Ad\""));
	}

	[Fact]
	public void FeedAddressIsFormedFromStoreSizeFormatAndHd() {
		Game g = new Game();
		string feed = (string)Game.Field(Ias, "m_baseUrl");
		// Json without HD gives the base plus "7.json". With HD, Json appends a lower-case "/true"
		// while Xml appends "/True", so the two formats write the flag differently.
		Assert.Equal(feed + "7.json", Url(FileExtension.Json, false));
		Assert.Equal(feed + "7.json/true", Url(FileExtension.Json, true));
		Assert.Equal(feed + "7.xml/True", Url(FileExtension.Xml, true));
		// A component added outside the scene keeps this default base address, so the address the
		// other checks use comes from the scene's setup.
		Assert.Equal("http://ias.example/ad/", Game.Field(new GameObject("other").AddComponent<IAS>(), "m_baseUrl"));
	}

	[Fact]
	public void FeedIsParsedAndCachedImagesAnswerAtOnce() {
		Game g = new Game();
		g.Until(() => Ias.IsReady("1"));
		List<Slot> slots = (List<Slot>)Game.Field(Ias, "m_slots");
		List<Container> containers = (List<Container>)Game.Field(Ias, "m_containers");
		// The feed yields three slots and three containers, in feed order.
		Assert.Equal(new[] { "1", "2", "3" }, slots.Select(s => s.SlotId));
		Assert.Equal(new[] { "puzzle", "racer", "golf" }, containers.Select(c => c.Description));
		Assert.Equal(256, slots[2].X);
		Assert.True(slots[0].Active);
		Assert.Equal(1400000000, containers[1].UpdateTime);
		// Readiness takes a slot id or an index. Index 0 is ready, while 3 and -1 are out of
		// range. Slot "3" is not ready until its image has been fetched.
		Assert.True(Ias.IsReady());
		Assert.True(Ias.IsReady(0));
		Assert.False(Ias.IsReady(3));
		Assert.False(Ias.IsReady(-1));
		Assert.False(Ias.IsReady("3"));
		int received = 0;
		// Slot 1's image is already cached, so GetAdvert raises OnAdReceived inside StartCoroutine
		// itself, before any frame runs.
		System.EventHandler<MELRATEC.Events.EventAdArgs> count = (s, e) => received++;
		IAS.OnAdReceived += count;
		Ias.StartCoroutine(Ias.GetAdvert("1", AdSize.Square));
		IAS.OnAdReceived -= count;
		Assert.Equal(1, received);
		// An unknown slot id and an out-of-range index both leave slot 1 as the loaded ad.
		Ias.StartCoroutine(Ias.GetAdvert("9", AdSize.Square));
		Ias.StartCoroutine(Ias.GetAdvert(7, AdSize.Square));
		g.Run("frames 5");
		Assert.Equal("1", Ias.LoadedAdInfo.SlotId);
		Ias.StartCoroutine(Ias.GetAdvert("3", AdSize.Square));
		g.Until(() => Ias.IsReady("3"));
		Assert.False(Ias.IsReady(1));

		// Pointing the base address at a missing path makes the next fetch fail, and the failure
		// is logged.
		typeof(IAS).GetField("m_baseUrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Ias, Game.Field(Ias, "m_baseUrl") + "none/");
		Ias.StartCoroutine(Ias.GetAdvert("3", AdSize.Banner));
		g.Until(() => g.Output.Contains("[log] Ad failed to load"));
	}

	[Fact]
	public void OnAndroidTheAppsOwnAdIsSkippedAndNoOtherFailsToLoad() {
		Game g = new Game(RuntimePlatform.Android);
		g.Until(() => Ias.IsReady("1"));
		Ias.StartCoroutine(Ias.GetAdvert(1, AdSize.Square));
		g.Run("frames 1");
		Assert.Equal("1", Ias.LoadedAdInfo.SlotId);
		// Once AndroidPackageName is set, requesting index 2 leaves nothing ready and logs the
		// failure immediately, before any frame runs.
		Ias.AndroidPackageName = "com.example";
		Ias.StartCoroutine(Ias.GetAdvert(2, AdSize.Square));
		Assert.False(Ias.IsReady());
		Assert.Equal("[log] Ad failed to load", g.Output.Last());

		// On iPhone, requesting index 1 ends with slot 2 loaded. After the store is switched to
		// Localhost, a banner request still leaves slot 2 loaded after 30 frames.
		g = new Game(RuntimePlatform.IPhonePlayer);
		g.Until(() => Ias.IsReady("1"));
		Ias.StartCoroutine(Ias.GetAdvert(1, AdSize.Square));
		g.Until(() => Ias.LoadedAdInfo.SlotId == "2");
		Ias.Platform = Store.Localhost;
		Ias.StartCoroutine(Ias.GetAdvert(AdSize.Banner));
		g.Run("frames 30");
		Assert.Equal("2", Ias.LoadedAdInfo.SlotId);
	}

	[Fact]
	public void InterstitialLoadsAtStartAndShowsOnLaterLevelsAndRestarts() {
		Game g = new Game();
		// The interstitial is requested during boot, so its received message is the second output
		// line.
		Assert.Equal("[log] AdmobAdListener - OnReceiveAdInterstitial() Fired.", g.Output[1]);
		g.StartRace();
		int shown = g.Output.Count(l => l.Contains("OnPresentScreenInterstitial"));
		Assert.Equal(1, shown);
		// RightArrow to the next level shows a second interstitial, and LeftArrow back shows none.
		// Restart from the pause menu is expected to bring the dismiss count to three.
		g.Run("frames 1 RightArrow", "frames 30");
		Assert.Equal(2, g.Output.Count(l => l.Contains("OnPresentScreenInterstitial")));
		g.Run("frames 1 LeftArrow", "frames 30");
		Assert.Equal(2, g.Output.Count(l => l.Contains("OnPresentScreenInterstitial")));
		g.Run("click _InGameGUI/Camera/Anchor/PauseMenu/btnRestart", "frames 1");
		Assert.Equal(3, g.Output.Count(l => l.Contains("OnDismissScreenInterstitial")));
		Assert.False(AdInter.ShouldDisplayInterstitial);
		// Init with null followed by a load is expected to report exactly one failure to receive.
		AdmobAd.Instance().Init(null);
		AdmobAd.Instance().LoadInterstitialAd(true);
		Assert.Equal(1, g.Output.Count(l => l.Contains("OnFailedToReceiveAdInterstitial")));
	}
}
