/*
 * Showroom that spins the displayed vehicle and lets buttons cycle its body colour and decal, with
 * the choice kept as shared indices in Globals. Start resets both indices, copies the inspector
 * material arrays into Globals and applies the selection. Each step call wraps its index and
 * reapplies through setChosen, which also switches on the light group matching the decal.
 */
using UnityEngine;

public class BikeSelectionRoom : MonoBehaviour {
	public Material[] carColor;
	public Material[] carDecal;
	protected Material[] mats;
	public Transform carlights;
	public int rotationSpeed = 10;
	// Use this for initialization
	void Start () {

		Globals.chosenColor = 0;
		// Start always begins at colour 0 and decal 4, so carDecal needs at least five entries.
		Globals.chosenModel = 4;

		mats 		= GameObject.Find("CarBody").renderer.materials;
		Globals.playerColors = new Material[carColor.Length];
		Globals.playerDecals = new Material[carDecal.Length];
		for (int x = 0; x < carColor.Length; x ++) {
			Globals.playerColors[x] = carColor[x];
		}
		for (int x = 0; x < carDecal.Length; x ++) {
			Globals.playerDecals[x] = carDecal[x];
		}
		// Slot 0 of the body materials holds the colour and slot 1 the decal.
		mats[0] = Globals.playerColors[Globals.chosenColor];
		mats[1] = Globals.playerDecals[Globals.chosenModel];

		Globals.unpause (true);
		setChosen();
		Globals.loadingFrontScreen = false;
	}
	
	void Update () {
		transform.Rotate(0,rotationSpeed*Time.deltaTime,0);
	}

	public void NextColor(){
		Globals.chosenColor += 1;
		if (Globals.chosenColor >= Globals.playerColors.Length) Globals.chosenColor = 0;
		setChosen ();
	}
	public void PreviousColor(){
		Globals.chosenColor -= 1;
		if (Globals.chosenColor < 0) Globals.chosenColor = Globals.playerColors.Length - 1;
		setChosen ();
	}
	public void NextModel(){
		Globals.chosenModel += 1;
		if (Globals.chosenModel >= Globals.playerDecals.Length) Globals.chosenModel = 0;
		setChosen ();
	}
	public void PreviousModel(){
		Globals.chosenModel -= 1;
		if (Globals.chosenModel < 0) Globals.chosenModel = Globals.playerDecals.Length - 1;
		setChosen ();
	}

	void setChosen(){
		mats[0]	= Globals.playerColors[Globals.chosenColor];
		mats[1] = Globals.playerDecals[Globals.chosenModel];
		GameObject.Find("CarBody").renderer.materials = mats;

		if (carlights){
			// Exactly one of LightsCar1 to LightsCar5 stays active, the one at chosenModel; a
			// chosenModel of 5 or more leaves all five off.
			for (int i = 0; i < 5; i ++){ 
				string lightName = "LightsCar" + (i+1).ToString ();
				carlights.FindChild (lightName).gameObject.SetActive(i == Globals.chosenModel);
			}
		}
	}
}
