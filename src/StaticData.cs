/*
 * Static holder for one shared label list, null until something assigns it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class StaticData {

	public static List<LabelTranslationDetails> savedLabels;
}
