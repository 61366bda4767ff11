/*
 * Shows a square advert from the IAS component as a clickable OnGUI button that opens the advert's
 * URL. Adverts are requested in Start and again on level loads. IAS raises OnAdReceived, and its
 * handler stores the URL and texture that OnGUI draws while on level 0, when paused or after the
 * player finishes.
 */
using UnityEngine;
using Helper;

public class AdIHA : MonoBehaviour {
	public GUISkin m_guiSkin;
	private bool m_display;
	private string m_url;
	private Texture2D m_texture;

	#region Event Handlers
	private void OnEnable( ) {
		IAS.OnAdReceived += HandleOnAdReceived;
	}

	private void OnDisable( ) {
		IAS.OnAdReceived -= HandleOnAdReceived;
	}

	private void HandleOnAdReceived( object sender, MELRATEC.Events.EventAdArgs e ) {
		m_url = e.AdInfo.AdUrl;
		m_texture = e.Image;
		// Only an advert that arrives while level 0 is loaded is shown outside the pause and
		// finish cases.
		m_display = ( Application.loadedLevel == 0 );
	}
	#endregion

	private void Start( ) {
		StartCoroutine( GetComponent< IAS >( ).GetAdvert( "1", MELRATEC.Enums.AdSize.Square ) );				
	}
	
	private void OnGUI( ) {
		GUI.skin = m_guiSkin;
		m_guiSkin.FindStyle( "Ad" ).normal.background = m_texture;
		if( m_texture != null && ( m_display || Globals.paused( ) || Globals.playerFinished ) ) {

			int screenArea = Screen.width * Screen.height;
			int adArea = m_texture.width * m_texture.height;
			// Scales the ad to cover 15% of the screen area: a 1000x600 screen and a 250x250
			// texture give sqrt(1.44) = 1.2, so the button is 300x300.
			float scale = Mathf.Sqrt( 0.15f * screenArea / adArea );
			float adWidth = m_texture.width * scale;
			float adHeight = m_texture.height * scale;

			if( Globals.paused( ) ) {
				if( GUI.Button( new Rect( Screen.width * 0.3f - adWidth * 0.5f, Screen.height * 0.6f - adHeight * 0.5f, adWidth, adHeight ), string.Empty, "Ad" ) ) {
					Application.OpenURL( m_url );
				}
			} else if( m_display ) {
				if( GUI.Button( new Rect( Screen.width * 0.2f - adWidth * 0.5f, Screen.height * 0.6f - adHeight * 0.5f, adWidth, adHeight ), string.Empty, "Ad" ) ) {
					Application.OpenURL( m_url );
				}
			} else {
				if( GUI.Button( new Rect( Screen.width * 0.2f - adWidth * 0.5f, Screen.height * 0.5f - adHeight * 0.5f, adWidth, adHeight ), string.Empty, "Ad" ) ) {
					Application.OpenURL( m_url );
				}
			}
		}
	}

	private void OnLevelWasLoaded( int levelIndex ) {
		// Level 1 requests nothing; level 2 and above use the request without "1" and hide the
		// advert outside pause and finish.
		if( levelIndex == 0 ) {
			StartCoroutine( GetComponent< IAS >( ).GetAdvert( "1", MELRATEC.Enums.AdSize.Square ) );
		} else if( levelIndex >= 2 ) {
			StartCoroutine( GetComponent< IAS >( ).GetAdvert( MELRATEC.Enums.AdSize.Square ) );
			m_display = false;
		}
	}
}
