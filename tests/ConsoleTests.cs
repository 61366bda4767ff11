/*
 * Opens the debug console with the backquote key and checks its window. Three identical logs show
 * as one label followed by a count box of 3, and errors draw in red. Collapse makes all three
 * repeats appear, and Clear removes every label. Close leaves an Open button, and only one such
 * button is drawn after the menu's restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ConsoleTests {
	[Fact]
	public void ConsoleGathersColoursCollapsesTogglesAndClears() {
		Game g = new Game();
		for (int i = 0; i < 3; i++) Debug.Log("lap done");
		Debug.LogError("engine failure");
		g.Run("frames 1");
		Assert.DoesNotContain(Host.DrawList, d => d.StartsWith("Window"));
		g.Run("frames 1 BackQuote");
		Assert.Contains("Window \"Console\" at (x:20.00, y:20.00, width:984.00, height:728.00)", Host.DrawList);
		int at = Host.DrawList.IndexOf("Label \"lap done\"");
		Assert.Equal("Box \"3\"", Host.DrawList[at + 1]);
		Assert.Contains("Label \"engine failure\" in RGBA(1.000, 0.000, 0.000, 1.000)", Host.DrawList);
		g.Run("gui Collapse", "frames 2");
		Assert.Equal(3, Host.DrawList.Count(d => d == "Label \"lap done\""));
		g.Run("gui Clear", "frames 2");
		Assert.DoesNotContain(Host.DrawList, d => d.StartsWith("Label"));
		g.Run("gui Close", "frames 2");
		Assert.Contains("Button \"Open\"", Host.DrawList);
		Assert.DoesNotContain(Host.DrawList, d => d.StartsWith("Window"));
		g.Run("click Menus/restart OnMouseDown", "frames 2");
		Assert.Single(Host.DrawList, d => d == "Button \"Open\"");
	}
}
