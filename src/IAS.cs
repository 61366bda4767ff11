/*
 * Fetches an ad feed as JSON from a URL built from the base URL, platform and ad size, and parses
 * it into container and slot lists. It then downloads and caches one slot's image as the current
 * ad. Each public GetAdvert coroutine first refreshes the feed through GetString when NeedUpdate
 * requires it, waiting on the shared m_ready flag. It then picks a slot by random index, by index
 * or by SlotId, and ends in the index overload, which loads the image. Results go out through
 * static events, and OnGUI draws the loaded texture while m_show is set. Only the first instance
 * survives.
 */
using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MELRATEC.Events;
using MELRATEC.Enums;
using MELRATEC.Data;
using MiniJson;
using System.Xml.Serialization;
using Melderex.EnumsExtensions;

public class IAS :MonoBehaviour {
	/// <summary>
	/// Shared by all IAS components. The first Awake sets it, so every later instance destroys its
	/// GameObject.
	/// </summary>
	private static bool instanceFound = false;
	[SerializeField]
	private Store m_platform;
	[SerializeField]
	private bool m_isHdStream;
	[SerializeField]
	private bool m_showDebugButtons;
	[SerializeField]
	private bool m_autoLoadAdvert;
	[SerializeField]
	private float m_timeOutForRetrievingAdInfoInSecond;
	[SerializeField]
	private float m_timeOutForRetrievingImageInSecond;
	[SerializeField]
	private string m_androidPackgeName;
	[SerializeField]
	private string m_iosAppId;
	[SerializeField]
	private string m_baseUrl = "http://ias.example/ad/";

	private const float REFRESH_RATE = 1800;  // 30 * 60 seconds

	private bool m_ready;   // Ad info request answered, received or failed
	private bool m_show;   // Ad is shown on screen
	private bool m_advertLoaded;  // whether pre-load ad is loaded
	/// <summary>
	/// Size of the last feed parsed successfully. It starts as None and only a successful parse
	/// updates it, so a failed fetch is requested again on the next call.
	/// </summary>
	private AdSize m_lastAdSizeRequested;
	/// <summary>
	/// Time.time when the last feed request started, or float.MinValue before any request. It also
	/// marks the start of that request's timeout.
	/// </summary>
	private float m_lastRequestTime;
	private Texture2D m_loadedAdTexture;
	private Slot m_loadedAdInfo;
	private static event EventHandler<EventAdArgs> onAdReceived;
	private static event EventHandler onAdFailedToLoad;
	private static event EventHandler onAdShown;
	private static event EventHandler onAdHidden;
	private List<Slot> m_slots;
	private List<Container> m_containers;
	/// <summary>
	/// Downloaded images keyed by SlotId. The map is emptied whenever a new feed is parsed.
	/// </summary>
	private Dictionary<string, Texture2D> m_textures;

	/// <summary>
	/// The events are static, so listeners subscribe without a reference to the instance. Only
	/// OnAdReceived carries arguments; the other three pass null EventArgs.
	/// </summary>
	public static event EventHandler<EventAdArgs> OnAdReceived {
		add { onAdReceived += value; }
		remove { onAdReceived -= value; }
	}

	public static event EventHandler OnAdFailedToLoad {
		add { onAdFailedToLoad += value; }
		remove { onAdFailedToLoad -= value; }
	}

	public static event EventHandler OnAdShown {
		add { onAdShown += value; }
		remove { onAdShown -= value; }
	}

	public static event EventHandler OnAdHidden {
		add { onAdHidden += value; }
		remove { onAdHidden -= value; }
	}

	public Store Platform {
		get { return m_platform; }
		set { m_platform = value; }
	}

	public float TimeOutForRetrievingAdInfoInSecond {
		get { return m_timeOutForRetrievingAdInfoInSecond; }
		set { m_timeOutForRetrievingAdInfoInSecond = Math.Max(value, 5); }
	}

	public float TimeOutForRetrievingImageInSecond {
		get { return m_timeOutForRetrievingImageInSecond; }
		set { m_timeOutForRetrievingImageInSecond = Math.Max(value, 5); }
	}

	public string AndroidPackageName {
		get { return m_androidPackgeName; }
		set { m_androidPackgeName = value; }
	}

	public string IOSAppId {
		get { return m_iosAppId; }
		set { m_iosAppId = value; }
	}

	public Dictionary<string, Texture2D> AdTextures {
		get { return m_textures; }
	}

	public Texture2D LoadedAdTexture {
		get { return m_loadedAdTexture; }
	}

	public Slot LoadedAdInfo {
		get { return m_loadedAdInfo; }
	}

	/// <summary>
	/// Example: after a Banner request at Time.time 100, a Banner call at 1000 gives a difference
	/// of 900 and no refresh. The same call at 1901 gives 1801 and refreshes. Any Square call
	/// refreshes at once.
	/// </summary>
	private bool NeedUpdate(AdSize adSize)
	{
		float timeDifference = Time.time - m_lastRequestTime;
		return
			m_lastRequestTime == float.MinValue  // First time request
			|| timeDifference > REFRESH_RATE // Last request was requested more than 30 minutes ago
			|| m_lastAdSizeRequested != adSize; // Different AdSize
	}

	private string GetUrl (FileExtension feedFormat, AdSize adSize, bool isHD = false)
	{
		if(feedFormat == FileExtension.Xml)
			return FormXMLUrl (adSize, isHD);
		else
			return FormJSONUrl (adSize, isHD);
	}

	private string FormJSONUrl (AdSize adSize, bool isHD = false)
	{
		// The path segment is the sum of the platform's and size's enum values, followed by the
		// extension's Description text. With values 3 and 20 the segment is 23. With isHD set,
		// /true is appended.
		string url = m_baseUrl + ((int)m_platform + (int)adSize).ToString () + FileExtension.Json.GetDescription ();
		if (isHD)
			url += "/" + isHD.ToString ().ToLower ();
		return url;
	}

	private string FormXMLUrl (AdSize adSize, bool isHD = false)
	{
		string url = m_baseUrl + ((int)m_platform + (int)adSize).ToString () + FileExtension.Xml.GetDescription ();
		// bool.ToString yields True, so this XML form appends /True with a capital letter, unlike
		// the JSON form. Callers in this class always request Json.
		if (isHD)
			url += "/" + isHD.ToString ();
		return url;
	} 

	/// <summary>
	/// Rebuilds m_containers from the feed's containers array. Each entry needs slotid, updatetime,
	/// active and description, and active must already be a JSON bool. A missing key or a bad
	/// number throws to the caller.
	/// </summary>
	private void PopulateContainerList (Dictionary<string, object> jsonDictionary)
	{
		if (m_containers == null)
			m_containers = new List<Container> ();
		else
			m_containers.Clear ();

		foreach (var v in (List<object>)jsonDictionary["containers"]) {
			var ct = (Dictionary<string, object>)v;
			m_containers.Add (
				new Container (
					ct["slotid"].ToString (),
					Int32.Parse (ct["updatetime"].ToString ()),
					(bool)ct["active"],
					ct["description"].ToString ()));
		}
	}

	/// <summary>
	/// Follows the same per-entry rule as containers, plus adurl, imgurl, hd, x and y. The adurl
	/// value is stored in the Slot's description field.
	/// </summary>
	private void PopulateSlotList (Dictionary<string, object> jsonDictionary)
	{
		if (m_slots == null)
			m_slots = new List<Slot> ();
		else
			m_slots.Clear ();

		foreach (var v in (List<object>)jsonDictionary["slots"]) {
			var sl = (Dictionary<string, object>)v;
			m_slots.Add (
				new Slot (
					sl["slotid"].ToString (),
					Int32.Parse (sl["updatetime"].ToString ()),
					(bool)sl["active"],
					sl["adurl"].ToString (),
					sl["imgurl"].ToString (),
					sl["hd"].ToString (),
					Int32.Parse (sl["x"].ToString ()),
					Int32.Parse (sl["y"].ToString ())));
		}
	}

	private IEnumerator GetString (FileExtension feedFormat, AdSize adSize, bool isHD = false)
	{
		// A size of None skips the network and marks the fetch finished, so waiting callers
		// continue.
		if(adSize == AdSize.None) {
			m_ready = true;
			yield break;
		}

		m_ready = false;
		WWW request = new WWW (GetUrl (feedFormat, adSize, isHD));
		m_lastRequestTime = Time.time;

		// Retrieve ad info with a time limit is set 
		while (!request.isDone && Time.time - m_lastRequestTime < m_timeOutForRetrievingAdInfoInSecond)
			yield return null;

		// The loop above polls once per frame. With a 10 second timeout and a start at Time.time
		// 50, it stops at 60 even if the request is unfinished, and an unfinished request counts
		// as a failure.
		bool received = false;
		if (request.isDone && request.error == null) {
			try {
				// Any exception from parsing or populating, such as a missing key or a wrong cast,
				// is swallowed here and reported through OnAdFailedToLoad below.
				var resultDictionary = request.text.dictionaryFromJson ();
				// Clearing the texture cache drops the previous feed's images, so each slot's
				// image is downloaded again after a refresh.
				m_textures.Clear ();
				m_slots.Clear ();
				m_containers.Clear ();
				PopulateContainerList (resultDictionary);
				PopulateSlotList (resultDictionary);
				m_lastAdSizeRequested = adSize;
				received = true;
			} catch (Exception) {
			}
		}
		if (!received && onAdFailedToLoad != null)
			onAdFailedToLoad (this, null);
		// Set on every path so the GetAdvert loops waiting on it can resume.
		m_ready = true;
	}

	// Use this for initialization
	void Awake ()
	{
		if(instanceFound == true) {
			Destroy(gameObject);
		} else {
			// An auto-loaded ad is shown as soon as its texture arrives, because m_show starts
			// true.
			m_show = m_autoLoadAdvert;
			m_ready = false;
			m_advertLoaded = false;
			instanceFound = true;
			m_lastAdSizeRequested = AdSize.None;
			m_lastRequestTime = float.MinValue;
			m_slots = new List<Slot> ();
			m_textures = new Dictionary<string, Texture2D>();
			m_containers = new List<Container>();
			// Keeps the single instance and its cache across scene loads.
			DontDestroyOnLoad(gameObject);
		}
	}
	
	void Start ()
	{
		if (m_autoLoadAdvert)
			StartCoroutine (GetAdvert (AdSize.Square));
	}

	void OnGUI ()
	{
		// IsReady being true means m_loadedAdTexture was set. The texture is drawn at the top-left
		// at its own pixel size.
		if (IsReady () && m_show) {
			GUI.DrawTexture (new Rect (0, 0, m_loadedAdTexture.width, m_loadedAdTexture.height),
			         m_loadedAdTexture);
		}
		
		if (m_showDebugButtons) {
			if (GUI.Button(new Rect(0, 50, 100, 100), "Show"))
				ShowAd();
		
			if (GUI.Button(new Rect(110, 50, 100, 100), "Hide"))
				HideAd();

			if (GUI.Button(new Rect(220, 50, 100, 100), "Refresh"))
				StartCoroutine (GetAdvert(AdSize.Banner));
		}
	}

	/// <summary>
	/// Retrieves a random advert from a specific container
	/// </summary>
	/// <returns>The advert.</returns>
	public IEnumerator GetAdvert(AdSize adSize = AdSize.Banner)
	{
		// On Localhost nothing is fetched and no event is raised.
		if(m_platform == Store.Localhost) {
			// Use for local testing
			yield break;
		}
		if(NeedUpdate(adSize)) {
			StartCoroutine (GetString (FileExtension.Json, adSize, m_isHdStream));
			while (!m_ready)
				yield return null;
		}
		// With an empty slot list, Next(0, 0) returns 0. The index overload rejects that index, so
		// the call ends without an event.
		int random = new System.Random().Next(0, m_slots.Count);
		StartCoroutine (GetAdvert (random, adSize));
	}

	public IEnumerator GetAdvert(int index, AdSize adSize = AdSize.Banner)
	{
		// After a successful refresh by the caller, this check is false and no second request is
		// made. After a failed one, the feed is requested again.
		if(NeedUpdate(adSize)) {
			StartCoroutine (GetString (FileExtension.Json, adSize, m_isHdStream));
			while (!m_ready)
				yield return null;
		}
		
		// An out-of-range index ends the call without raising any event.
		if (index < 0 || index > m_slots.Count - 1)
			yield break;

		// If the chosen slot's ad URL contains this app's package name, ignoring case, the first
		// slot whose URL does not contain it is used instead. A result of -1 means every slot
		// contains it.
		if(Application.platform == RuntimePlatform.Android
		   && m_slots[index].AdUrl.ToLower().Contains(m_androidPackgeName.ToLower()))
		{  // Android specific
			index = m_slots.FindIndex
				(
					s=>!s.AdUrl.ToLower().Contains(m_androidPackgeName.ToLower())
				);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer
		        && m_slots[index].AdUrl.ToLower().Contains(m_iosAppId.ToLower()))
		{  // iOS specific
			// Applies the same replacement on iOS, matched against the app id.
			index = m_slots.FindIndex
				(
					s=>!s.AdUrl.ToLower().Contains(m_iosAppId.ToLower())
				);
		}

		// Cleared before loading so that IsReady and OnGUI report no ad until a new texture is
		// set.
		m_advertLoaded = false;
		if (index == -1) {
			if (onAdFailedToLoad != null)
				onAdFailedToLoad (this, null);
			yield break;
		}
		
		// Return cached ad if the random text is in the cached ad list
		if (m_textures.ContainsKey(m_slots[index].SlotId)) {
			m_advertLoaded = true;
			m_loadedAdTexture = m_textures[m_slots[index].SlotId];
			m_loadedAdInfo = m_slots[index];
			
			if (onAdReceived != null)
				onAdReceived (this, new EventAdArgs (m_slots[index], m_loadedAdTexture));
			yield break;
		}

		WWW request = new WWW (m_slots[index].ImgUrl);
		float currentTime = Time.time;
		// The image download has its own timeout, counted from here rather than from
		// m_lastRequestTime.
		while (!request.isDone && Time.time - currentTime < m_timeOutForRetrievingImageInSecond)
			yield return null;

		// On an error or a timeout no event is raised and IsReady stays false.
		if (request.isDone && request.error == null) {
			// Another GetAdvert may have cached this SlotId while this download waited, and
			// Dictionary.Add throws on a duplicate key.
			if (!m_textures.ContainsKey (m_slots[index].SlotId))
				m_textures.Add (m_slots[index].SlotId, request.texture);

			m_advertLoaded = true;
			m_loadedAdTexture = request.texture;
			m_loadedAdInfo = m_slots[index];
			
			if (onAdReceived != null)
				onAdReceived (this, new EventAdArgs (m_slots[index], request.texture));
		}
	}

	public IEnumerator GetAdvert(string advertReference, AdSize adSize = AdSize.Banner)
	{
		if(NeedUpdate(adSize)) {
			StartCoroutine (GetString (FileExtension.Json, adSize, m_isHdStream));
			while (!m_ready)
				yield return null;
		}

		if (m_slots == null)
			yield break;

		// Matches SlotId exactly and is case-sensitive. An unknown id ends the call without an
		// event.
		var idx = m_slots.FindIndex (s => s.SlotId == advertReference);
		if (idx != -1)
			StartCoroutine (GetAdvert (idx, adSize));
		else
			yield break;
	}

	public bool IsReady ()
	{
		return m_advertLoaded;
	}

	/// <summary>
	/// True when the slot at this index has a cached image, whichever ad is currently loaded.
	/// </summary>
	public bool IsReady (int index)
	{
		if (index < 0 || index > m_slots.Count - 1)
			return false;
		
		return m_textures != null
			&& m_textures.ContainsKey (m_slots[index].SlotId);
	}

	/// <summary>
	/// Takes a SlotId, which is the key of m_textures.
	/// </summary>
	public bool IsReady (string advertReference)
	{
		return m_textures != null
			&& m_textures.ContainsKey (advertReference);
	}

	public void ShowAd ()
	{
		// Only sets the flag. OnGUI draws nothing until an ad is also loaded.
		m_show = true;

		if (onAdShown != null)
			onAdShown (this, null);
	}

	public void HideAd ()
	{
		m_show = false;

		if (onAdHidden != null)
			onAdHidden (this, null);
	}
}
