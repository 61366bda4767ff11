/*
 * Dresses the win-screen car in the player's chosen color and decal materials and switches on its
 * stop and reverse lights. It then sets Globals.level back to 1. SetColor writes material slots 0
 * and 2 and activates the light group matching the chosen model.
 */
using UnityEngine;

public class CarWinScreen : MonoBehaviour {
	
	
	private LensFlareLight _lightStopL;
	private LensFlareLight _lightStopR;
	private LensFlareLight _lightRevL;
	private LensFlareLight _lightRevR;
	
	// Use this for initialization
	void Start () {
	
		SetColor(Globals.playerColors[Globals.chosenColor], 
				 Globals.playerDecals[Globals.chosenModel], 
				 Globals.chosenModel);
	
		Globals.level = 1;
	}
	
	public void SetColor(Material c, Material d, int lightsPres)
	{
		// set player texture colors
		Material[] m = transform.FindChild("CarGraphics").renderer.materials;
		// Unity's materials getter returns a copy, so the edited array must be assigned back, as
		// the next lines do.
		m[0] = c;
		m[2] = d;
		transform.FindChild("CarGraphics").renderer.materials = m;
		
		// set lights
		Transform t = transform.FindChild ("Lights").FindChild("LightsCar"+(lightsPres+1).ToString());
		// lightsPres is zero-based while the group names start at 1, so model 0 activates
		// LightsCar1.
		t.gameObject.SetActive(true);
				
		Transform obj = t.FindChild("StopLightL");
		obj.gameObject.SetActive(true);
		_lightStopL = obj.GetComponent<LensFlareLight>();
		// With autoOff set, each light fades from full intensity to zero at its switchSpeed unless
		// ForceLightOn keeps feeding it.
		_lightStopL.autoOff = true;
		obj = t.FindChild("StopLightR");
		obj.gameObject.SetActive(true);
		_lightStopR = obj.GetComponent<LensFlareLight>();
		_lightStopR.autoOff = true;		
				
		obj = t.FindChild("ReverseLightL");
		obj.gameObject.SetActive(true);
		_lightRevL = obj.GetComponent<LensFlareLight>();
		_lightRevL.autoOff = true;
		obj = t.FindChild("ReverseLightR");
		obj.gameObject.SetActive(true);
		_lightRevR = obj.GetComponent<LensFlareLight>();
		_lightRevR.autoOff = true;		
	}
}
