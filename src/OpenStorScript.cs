using UnityEngine;

public class OpenStorScript : MonoBehaviour
{
	// The store URL to open
	public string StoreLink = "Enter Store URL";
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void OpenShop()
	{
		Application.OpenURL(StoreLink);
	}
}
