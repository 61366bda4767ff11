/*
 * Logs banner, interstitial and shown/hidden ad events raised by the static AdmobAdAgent events,
 * and loads a new interstitial after one fails or is presented. Awake passes the shared flag to
 * AdmobAdAgent.RetainGameObject and calls AdmobAd.Instance. OnEnable subscribes each handler and
 * OnDisable removes the same set, so the two lists must stay in step.
 */
using UnityEngine;

public class AdmobAdListener : MonoBehaviour
{
    /// <summary>
    /// When false, the handlers stay subscribed but write nothing to the log, and the interstitial
    /// reloads still happen.
    /// </summary>
    public  bool            debug = true;

    /// <summary>
    /// Static, so every listener instance shares it across scene loads; it is passed by reference
    /// to RetainGameObject.
    /// </summary>
    static bool _instanceFound = false;
    
    void Awake()
    {
        AdmobAdAgent.RetainGameObject( ref _instanceFound, gameObject );
        AdmobAd.Instance();
    }

    /// <summary>
    /// Static events hold a reference to this object, so each += here needs its matching -= in
    /// OnDisable, or a disabled listener would still be called.
    /// </summary>
    void    OnEnable()
    {
        // Banner Ads
        AdmobAdAgent.OnReceiveAd                += OnReceiveAd;
        AdmobAdAgent.OnFailedToReceiveAd        += OnFailedToReceiveAd;

        AdmobAdAgent.OnPresentScreen            += OnPresentScreen;
        AdmobAdAgent.OnDismissScreen            += OnDismissScreen;
        AdmobAdAgent.OnLeaveApplication         += OnLeaveApplication;
        // Interstitial Ads
        AdmobAdAgent.OnReceiveAdInterstitial           += OnReceiveAdInterstitial;
        AdmobAdAgent.OnFailedToReceiveAdInterstitial   += OnFailedToReceiveAdInterstitial;

        AdmobAdAgent.OnPresentScreenInterstitial       += OnPresentScreenInterstitial;
        AdmobAdAgent.OnDismissScreenInterstitial       += OnDismissScreenInterstitial;
        AdmobAdAgent.OnLeaveApplicationInterstitial    += OnLeaveApplicationInterstitial;
        // Unity Ads
        AdmobAdAgent.OnAdShown                  += OnAdShown;
        AdmobAdAgent.OnAdHidden                 += OnAdHidden;
    }


    void    OnDisable()
    {
        // Banner Ads
        AdmobAdAgent.OnReceiveAd                -= OnReceiveAd;
        AdmobAdAgent.OnFailedToReceiveAd        -= OnFailedToReceiveAd;

        AdmobAdAgent.OnPresentScreen            -= OnPresentScreen;
        AdmobAdAgent.OnDismissScreen             -= OnDismissScreen;
        AdmobAdAgent.OnLeaveApplication          -= OnLeaveApplication;
        // Interstitial Ads
        AdmobAdAgent.OnReceiveAdInterstitial           -= OnReceiveAdInterstitial;
        AdmobAdAgent.OnFailedToReceiveAdInterstitial   -= OnFailedToReceiveAdInterstitial;

        AdmobAdAgent.OnPresentScreenInterstitial       -= OnPresentScreenInterstitial;
        AdmobAdAgent.OnDismissScreenInterstitial       -= OnDismissScreenInterstitial;
        AdmobAdAgent.OnLeaveApplicationInterstitial    -= OnLeaveApplicationInterstitial;
        // Unity Ads
        AdmobAdAgent.OnAdShown                  -= OnAdShown;
        AdmobAdAgent.OnAdHidden                 -= OnAdHidden;
    }


    //
    // Receive Ad Banner Listener
    //
    void    OnReceiveAd()
    {
        // debug is read on every event, so toggling it at runtime takes effect at once.
        if( debug )
            Debug.Log( GetType() + " - OnReceiveAd() Fired." );
    }

    void    OnFailedToReceiveAd( string err )
    {
        if( debug )
            Debug.Log( GetType() + " - OnFailedToReceiveAd() Fired. Error: " + err );
    }

    void    OnPresentScreen()
    {
        if( debug )
            Debug.Log( GetType() + " - OnPresentScreen() Fired." );
    }

    void    OnDismissScreen()
    {
        if( debug )
            Debug.Log( GetType() + " - OnDismissScreen() Fired." );
    }

    void    OnLeaveApplication()
    {
        if( debug )
            Debug.Log( GetType() + " - OnLeaveApplication() Fired." );
    }

    //
    // Receive Ad Interstitial Listener
    //
    void    OnReceiveAdInterstitial()
    {
        if( debug )
            Debug.Log( GetType() + " - OnReceiveAdInterstitial() Fired." );
    }

	void    OnFailedToReceiveAdInterstitial( string err )
    {
        if( debug )
            Debug.Log( GetType() + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err );
            // Runs whether or not debug is set, because the if above covers only the log call; a
            // failed interstitial is requested again with LoadInterstitialAd(true).
            AdmobAd.Instance().LoadInterstitialAd( true );
    }

	void    OnPresentScreenInterstitial()
    {
        if( debug )
            Debug.Log( GetType() + " - OnPresentScreenInterstitial() Fired." );
            // Also runs unconditionally: while an interstitial is on screen, the next one starts
            // loading.
            AdmobAd.Instance().LoadInterstitialAd( true );
    }

	void    OnDismissScreenInterstitial()
    {
        if( debug )
            Debug.Log( GetType() + " - OnDismissScreenInterstitial() Fired." );
    }

	void    OnLeaveApplicationInterstitial()
    {
        if( debug )
            Debug.Log( GetType() + " - OnLeaveApplicationInterstitial() Fired." );
    }

    //
    // Unity Ads Listener
    //
    void    OnAdShown()
    {
        if( debug )
            Debug.Log( GetType() + " - OnAdShown() Fired." );
    }

    void    OnAdHidden()
    {
        if( debug )
            Debug.Log( GetType() + " - OnAdHidden() Fired." );
    }

}
