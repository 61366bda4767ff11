/*
 * Checks library helpers without booting a Game: time and angle formatting, array index lookup,
 * point-to-line distance, shadow rectangles, enum descriptions, visibility from a camera, and the
 * ad data classes.
 */
using System.Linq;
using MELRATEC.Data;
using MELRATEC.Enums;
using MELRATEC.Events;
using Melderex.EnumsExtensions;
using UnityEngine;
using Xunit;

public class LibraryTests {
	[Fact]
	public void MathHelpersFormatTimesAnglesIndicesDistancesAndShadows() {
		// Negative times print dashes. Otherwise the time is written as minutes, seconds and
		// truncated hundredths: 65.257 gives 01:05:25 and 600.999 gives 10:00:99.
		Assert.Equal("--:--:--", MathExt.formatTime(-0.01f));
		Assert.Equal("00:00:00", MathExt.formatTime(0));
		Assert.Equal("01:05:25", MathExt.formatTime(65.257f));
		Assert.Equal("10:00:99", MathExt.formatTime(600.999f));
		// Angles come back in the range 0 to 360, so the two negative directions give 270 and 315.
		Assert.Equal(0, MathExt.Atan2Deg(0, 1));
		Assert.Equal(90, MathExt.Atan2Deg(1, 0), 3);
		Assert.Equal(270, MathExt.Atan2Deg(-1, 0), 3);
		Assert.Equal(315, MathExt.Atan2Deg(-1, 1), 3);
		Transform[] ts = { new GameObject("a").transform, new GameObject("b").transform };
		Assert.Equal(1, MathExt.IndexOf(ts, ts[1]));
		Assert.Equal(-1, MathExt.IndexOf(ts, new GameObject("c").transform));
		// Point (1,2) lies 2 from the line along the x axis, and the six-float overload gives 3
		// for its case.
		Assert.Equal(2, MathExt.DistanceFromLine(new Vector2(1, 2), new Vector2(0, 0), new Vector2(4, 0)), 4);
		Assert.Equal(3, MathExt.DistanceFromLine(3, 0, 0, 0, 0, 5), 4);
		// The rectangle is shifted by the offset and grows by it: (10,20,30,40) with 2 gives
		// (12,22,32,42).
		Assert.Equal(new Rect(12, 22, 32, 42), MathExt.ShadowRect(new Rect(10, 20, 30, 40), 2));
	}

	[Fact]
	public void EnumDescriptionFallsBackToTheName() {
		// Values without their own description fall back to the member name, or to the number for
		// an undefined value such as 5.
		Assert.Equal(".json", FileExtension.Json.GetDescription());
		Assert.Equal("Default", FileExtension.Default.GetDescription());
		Assert.Equal("GooglePlay", Store.GooglePlay.GetDescription());
		Assert.Equal("5", ((Store)5).GetDescription());
	}

	[Fact]
	public void RendererIsVisibleOnlyInsideTheCamerasView() {
		Camera cam = new GameObject("cam").AddComponent<Camera>();
		Renderer ahead = new GameObject("ahead").AddComponent<MeshRenderer>();
		ahead.transform.position = new Vector3(0, 0, 10);
		Renderer behind = new GameObject("behind").AddComponent<MeshRenderer>();
		behind.transform.position = new Vector3(0, 0, -10);
		// A default camera at the origin sees the renderer at +10 on z but not the one at -10.
		Assert.True(ahead.IsVisibleFrom(cam));
		Assert.False(behind.IsVisibleFrom(cam));
	}

	[Fact]
	public void AdDataKeepsTheFeedsFields() {
		Slot slot = new Slot("2", 60, true, "https://example.com/app", "https://example.com/a.png", "false", 300, 250);
		Texture2D image = new Texture2D(300, 250);
		// The event args keep the slot's fields and the very same texture object.
		EventAdArgs args = new EventAdArgs(slot, image);
		Assert.Equal("https://example.com/app", args.AdInfo.AdUrl);
		Assert.Same(image, args.Image);
		Assert.Equal("[Slot: SlotId=2, UpdateTime=60, Active=True, AdUrl=https://example.com/app, ImgUrl=https://example.com/a.png, Hd=false, X=300, Y=250]", slot.ToString());
		Assert.Equal("[Container: SlotId=1, UpdateTime=5, Active=False, Description=d]", new Container("1", 5, false, "d").ToString());
	}
}
