using UnityEngine;

public class Powerups : MonoBehaviour {
	public powerupType pupType;
	
	public enum powerupType {
		Repair,
		Nitro
	}
	
	// takes the used pickup off the track
	public void PickUp()
	{
		gameObject.SetActive(false);
	}
}
