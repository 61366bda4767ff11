/*
 * Pairs a UILabel with the key its text is looked up by; entries start active.
 */
using System;
using UnityEngine;

[Serializable]
public class LabelTranslationDetails {

	public UILabel LabelReference;
	public string Key;

	public bool Active;
	
	public LabelTranslationDetails(string key, UILabel labelReference)
	{
		LabelReference = labelReference;
		Key = key;
		Active = true;
	}
}
