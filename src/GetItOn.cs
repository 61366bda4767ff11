/*
 * Opens the store page selected in the inspector through m_store when OnClick runs. Each store
 * maps to one URL constant, and Store.None opens nothing.
 */
using UnityEngine;

public class GetItOn : MonoBehaviour {
	//Replace with your app id.
	private const string ITUNES_URL = "https://itunes.apple.com/gb/app/YOUR_APP_NAME/idYOUR_APP_ID";
	private const string GOOGLEPLAY_URL = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID";
	private const string AMAZON_URL = "";

	public enum Store {
		None,
		Itunes,
		GooglePlay,
		Amazon
	}

	[SerializeField]
	private Store m_store = Store.None;

	private void OnClick( ) {
		switch( m_store ) {
		case Store.Itunes:
			Application.OpenURL( ITUNES_URL );
			break;
		case Store.GooglePlay:
			Application.OpenURL( GOOGLEPLAY_URL );
			break;
		case Store.Amazon:
			Application.OpenURL( AMAZON_URL );
			break;
		case Store.None:
			//Do nothing
			break;
		}
	}
}
