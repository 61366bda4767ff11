/*
 * Checks helpers that place cameras and GUI, the editor-only guides and click effects, what the
 * web player hides, and LookAtScript's object list and log. The minimap viewport must lie strictly
 * inside the screen, with its orthographic size equal to its height. The speedometer's x is
 * derived from the screen aspect.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HelperTests {
	[Fact]
	public void ViewportCropsTheMinimapCameraAndGuiIsPlacedByAspect() {
		Game g = new Game();
		g.StartRace();
		Camera map = Game.Get<Camera>("MinimapCam");
		Assert.True(map.rect.x > 0 && map.rect.y > 0 && map.rect.x + map.rect.width < 1 && map.rect.y + map.rect.height < 1);
		Assert.Equal(map.rect.height, map.orthographicSize, 4);
		Transform speedo = GameObject.Find("_InGameGUI/Camera/Anchor/InGame/Speedo").transform;
		// For a 1024x768 screen: tan 15° × 500 × 1024/768 × 0.8 ≈ 142.9.
		Assert.Equal(Mathf.Tan(15 * Mathf.Deg2Rad) * 500 * 1024 / 768 * 0.8f, speedo.localPosition.x, 2);
	}

	[Fact]
	public void EditorGuidesClickEffectsPersistenceAndWebHiding() {
		Game g = new Game(RuntimePlatform.WindowsEditor);
		g.Run("frames 1");
		Assert.Contains("Label \"320x240\" LowerRight", Host.DrawList);
		Assert.Contains("Label \"1024x768\" at (x:0.00, y:0.00, width:50.00, height:20.00)", Host.DrawList);
		// The click effect appears one frame after the mouse press, not on the press frame itself.
		g.Run("frames 1 Mouse0");
		Assert.DoesNotContain(Host.Objects, o => o.name == "Effect(Clone)");
		g.Run("frames 1");
		Assert.Single(Host.Objects, o => o.name == "Effect(Clone)" && o.activeInHierarchy);
		g.Run("click UIRoot/Camera/Anchor/Panel/choosing/btnStartRace", "frames 30");
		Assert.NotNull(GameObject.Find("DarkMatter/Console"));
		Assert.NotNull(GameObject.Find("IAS"));
		Assert.Contains(Host.DrawList, d => d.StartsWith("Gizmo sphere"));

		// On the web player the quit item is removed and the resolution guides are not drawn.
		g = new Game(RuntimePlatform.WindowsWebPlayer);
		Assert.Null(GameObject.Find("Menus/quitGame"));
		Assert.NotNull(GameObject.Find("Menus/startrace"));
		Assert.DoesNotContain(Host.DrawList, d => d.Contains("320x240"));
	}

	[Fact]
	public void LookAtScriptListsAndLogsItsObjects() {
		Game g = new Game();
		LookAtScript look = new LookAtScript();
		GameObject a = new GameObject("a");
		a.transform.position = new Vector3(1, 2, 3);
		look.AddTransObject(a);
		look.AddTransObject(GameObject.Find("Menus"));
		Assert.Equal(2, look.objectList.Count);
		look.LogObjects();
		// Each position is logged with one decimal place, in the order the objects were added.
		Assert.Equal(new[] { "[log] (1.0, 2.0, 3.0)", "[log] (0.0, 0.0, 0.0)" }, g.Output.Skip(g.Output.Count - 2));
	}
}
