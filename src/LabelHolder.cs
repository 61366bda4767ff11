/*
 * Keeps a serialized list of label entries and writes each label's text from Language.Get using
 * its key, either when added or in bulk through UpdateTranslations; CleanTranslations drops
 * entries whose Active flag is false.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LabelHolder : MonoBehaviour {
	
	public void AddLabel (LabelTranslationDetails labelToBeAdded, bool autoTranslate = true)
	{
		if(autoTranslate)
		{
			labelToBeAdded.LabelReference.text = Language.Get(labelToBeAdded.Key);
		}
		Labels.Add(labelToBeAdded);
	}
	
	public void EmptyList()
	{
		Labels = new List<LabelTranslationDetails>();
	}
	
	public void UpdateTranslations()
	{
		foreach (LabelTranslationDetails detail in Labels) 
		{
			TranslateLabel(detail);
		}
	}
	
	public void CleanTranslations()
	{
		// Builds a new list with only the Active entries, so any other reference to the old list
		// still holds the dropped ones.
		Labels = Labels.Where(t => t.Active).ToList();
	}
	
	public void TranslateLabel (LabelTranslationDetails label)
	{
		label.LabelReference.text = Language.Get(label.Key);
	}
	
	[SerializeField]
	private List<LabelTranslationDetails> labels = new List<LabelTranslationDetails>();
	
	public List<LabelTranslationDetails> Labels
	{ 
		get 
		{
			return labels;
		}
		set
		{
			labels = value;
		}
	}
}
