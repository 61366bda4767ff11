/*
 * Stand-in for NGUI's widgets (not NGUI's code): labels and sprites keep their text and colour,
 * and a button knows whether it is enabled. The host's click command honours isEnabled.
 */
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget {
}

public class UIButton : MonoBehaviour {
	public bool isEnabled = true;
}
