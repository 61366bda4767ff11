using UnityEngine;

public class AdjustDPI : MonoBehaviour
{
    void Awake()
    {
        TouchScript.TouchManager t = GetComponent<TouchScript.TouchManager>();
        if (t == null)
        {
            Debug.Log("TouchManager could not be found");
            return;
        }
        GetComponent<TouchScript.TouchManager>().LiveDPI = Screen.dpi == 0 ? 72 : Screen.dpi;
    }
}
