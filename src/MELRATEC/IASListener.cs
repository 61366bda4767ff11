/*
 * Logs IAS ad events when m_debug is set. Only the first instance survives scene loads; later ones
 * destroy their GameObject.
 */
using System;
using UnityEngine;
using MELRATEC.Events;

namespace MELRATEC
{
	public class IASListener : MonoBehaviour
	{
		private static bool instanceFound = false;
		[SerializeField]
		private bool m_debug;

		void Awake ()
		{
			if (instanceFound == true) {
				Destroy (gameObject);
			} else {
				instanceFound = true;
				DontDestroyOnLoad (this);
			}
		}
		
		/// <summary>
		/// Subscribing here and removing the handlers in OnDisable keeps IAS's static events from
		/// calling this listener while it is disabled or destroyed.
		/// </summary>
		void OnEnable ()
		{
			IAS.OnAdFailedToLoad += OnAdFailedToLoad;
			IAS.OnAdReceived += OnAdReceived;
			IAS.OnAdHidden += OnAdHidden;
			IAS.OnAdShown += OnAdShown;
		}
		
		void OnDisable ()
		{
			IAS.OnAdFailedToLoad -= OnAdFailedToLoad;
			IAS.OnAdReceived -= OnAdReceived;
			IAS.OnAdHidden -= OnAdHidden;
			IAS.OnAdShown -= OnAdShown;
		}
		
		void OnAdReceived (object sender, EventAdArgs args)
		{
			if (m_debug)
				Debug.Log (string.Format("Ad received: {0}", args.AdInfo));
		}
		
		/// <summary>
		/// The args here are null, as IAS raises this event without arguments, so they are not
		/// read.
		/// </summary>
		void OnAdFailedToLoad (object sender, EventArgs args)
		{
			if (m_debug)
				Debug.Log ("Ad failed to load");
		}
		
		void OnAdShown (object sender, EventArgs args)
		{
			if (m_debug)
				Debug.Log ("Ad shown");
		}
		
		void OnAdHidden (object sender, EventArgs args)
		{
			if (m_debug)
				Debug.Log ("Ad hidden");
		}
	}
}
