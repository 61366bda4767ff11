/*
 * Stand-in for the AdMob plug-in (not its code): a plain interstitial that serves no real ads.
 * Loading succeeds once an ad unit id is set and raises OnReceiveAdInterstitial, or raises
 * OnFailedToReceiveAdInterstitial; showing a loaded ad raises OnPresentScreenInterstitial and
 * OnDismissScreenInterstitial. A load asked for while a failure is being reported is not retried
 * at once, so a listener that reloads on failure does not loop forever.
 */
using System;
using UnityEngine;

public class AdmobAd {
	static AdmobAd instance;
	string adUnitId;
	bool loaded, failing;

	public static AdmobAd Instance() {
		if (instance == null) instance = new AdmobAd();
		return instance;
	}

	public void Init(string adUnitId) {
		this.adUnitId = adUnitId;
	}

	public void LoadInterstitialAd(bool isTesting) {
		if (failing) return;
		loaded = !string.IsNullOrEmpty(adUnitId);
		if (loaded) {
			AdmobAdAgent.Raise(AdmobAdAgent.OnReceiveAdInterstitial);
			return;
		}
		failing = true;
		try {
			if (AdmobAdAgent.OnFailedToReceiveAdInterstitial != null) AdmobAdAgent.OnFailedToReceiveAdInterstitial("No ad unit id set");
		} finally {
			failing = false;
		}
	}

	public void ShowInterstitialAd() {
		if (!loaded) return;
		loaded = false;
		AdmobAdAgent.Raise(AdmobAdAgent.OnPresentScreenInterstitial);
		AdmobAdAgent.Raise(AdmobAdAgent.OnDismissScreenInterstitial);
	}
}

public class AdmobAdAgent : MonoBehaviour {
	public static Action OnReceiveAd;
	public static Action<string> OnFailedToReceiveAd;
	public static Action OnPresentScreen;
	public static Action OnDismissScreen;
	public static Action OnLeaveApplication;
	public static Action OnReceiveAdInterstitial;
	public static Action<string> OnFailedToReceiveAdInterstitial;
	public static Action OnPresentScreenInterstitial;
	public static Action OnDismissScreenInterstitial;
	public static Action OnLeaveApplicationInterstitial;
	public static Action OnAdShown;
	public static Action OnAdHidden;

	internal static void Raise(Action e) {
		if (e != null) e();
	}

	/// <summary>Keeps the first listener object across levels and destroys any later copy.</summary>
	public static void RetainGameObject(ref bool instanceFound, GameObject go) {
		if (instanceFound) {
			Destroy(go);
			return;
		}
		instanceFound = true;
		DontDestroyOnLoad(go);
	}
}
