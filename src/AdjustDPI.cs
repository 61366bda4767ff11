/*
 * Sets the TouchManager's LiveDPI on this GameObject from the screen DPI, using 72 when Unity
 * reports 0 for an unknown DPI.
 */
using UnityEngine;

public class AdjustDPI : MonoBehaviour
{
    void Awake()
    {
        TouchScript.TouchManager touchManager = GetComponent<TouchScript.TouchManager>();
        if (touchManager == null)
        {
            Debug.Log("TouchManager could not be found");
            return;
        }
        touchManager.LiveDPI = Screen.dpi == 0 ? 72 : Screen.dpi;
    }
}
