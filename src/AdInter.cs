using UnityEngine;

public class AdInter : MonoBehaviour {
	public enum Platform {
		NA,
		Itunes,
		GooglePlay,
		Amazon
	}

	[SerializeField]
	private Platform m_platform;
	[SerializeField]
	private string m_googleplayInterstitialId;
	[SerializeField]
	private string m_amazonInterstitialId;
	[SerializeField]
	private string m_iOSInterstitialId;

	private static bool shouldDisplayInterstitial;

	public static bool ShouldDisplayInterstitial {
		get {
			return shouldDisplayInterstitial;
		}
		set {
			shouldDisplayInterstitial = value;
		}
	}

	private void Awake( ) {
		switch( m_platform ) {
		case Platform.Itunes:
			AdmobAd.Instance( ).Init( m_iOSInterstitialId );
			break;
		case Platform.GooglePlay:
			AdmobAd.Instance( ).Init( m_googleplayInterstitialId );
			break;
		case Platform.Amazon:
			AdmobAd.Instance( ).Init( m_amazonInterstitialId );
			break;
		case Platform.NA:
			//Do nothing
			break;
		}
		AdmobAd.Instance( ).LoadInterstitialAd( true );
	}

	/// <summary>
	/// This will be called each time a new level is loaded.
	/// </summary>
	/// <param name="levelIndex">The build index of the level that was loaded.</param>
	private void OnLevelWasLoaded( int levelIndex ) {
		if( levelIndex > 2 || ShouldDisplayInterstitial ) {
			AdmobAd.Instance( ).ShowInterstitialAd( );
			ShouldDisplayInterstitial = false;
		}
	}
}
