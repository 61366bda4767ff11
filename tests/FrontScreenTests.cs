using UnityEngine;
using Xunit;

public class FrontScreenTests {
	const string Menu = "UIRoot/Camera/Anchor/Panel/";

	[Fact]
	public void CarChoiceCyclesColourAndDecalAndSwitchesTheLights() {
		Game g = new Game();
		g.Run("frames 1", "click " + Menu + "choosing/btnNextCar", "click " + Menu + "choosing/btnPrevColor", "frames 1");
		Assert.Equal(new[] { "Black", "Decal1" }, System.Array.ConvertAll(Game.Get<Renderer>("CarBody").materials, m => m.name));
		Assert.NotNull(GameObject.Find("FrontScreenGuiCamera/CarLights/LightsCar1"));
		Assert.Null(GameObject.Find("FrontScreenGuiCamera/CarLights/LightsCar5"));
		Assert.Equal(0, Globals.chosenModel);
		Assert.Equal(4, Globals.chosenColor);
	}
}
