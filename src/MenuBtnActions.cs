/*
 * Maps menu button action strings to game actions through Globals and scene loads. Unknown strings
 * and both playerColor actions do nothing.
 */
using UnityEngine;
	public static class MenuBtnActions {
		public static void doAction(string act, bool switchState) {
			switch(act) {
				case "resume":
					Globals.unpause(false);
					break;
				case "restart":
					Globals.restartRace();
					break;
				case "nextrace":
					// "nextrace" advances Globals.level before loading "LoadingScreen", while
					// "startrace" resets it to 1.
					Globals.level = Globals.level + 1;
					Application.LoadLevel("LoadingScreen");
					break;
				case "startrace":
					Globals.level = 1;
					Globals.StartRace();
					break;
				case "playerColorNext":
					break;
				case "playerColorPrev":
					break;
				case "gotoPickScreen":
					Application.LoadLevel("carSelectionScreen");
					break;
				case "backToMain":
					Application.LoadLevel("FrontScreen3D");
					Globals.unpause(true);
					break;
				case "quitGame":
					Application.Quit();
					break;
				case "soundToggle":
					if(Globals.soundEnabled) {
						Globals.soundEnabled = false;
					} else {
						Globals.soundEnabled = true;
					}
					break;
				case "newGame":
					// Find returns null if no object named "Menus" exists, and this line then
					// throws.
					GameObject.Find("Menus").GetComponent<Animation>().Play();
					break;
				default:
					break;
			}
		}
		
	}
