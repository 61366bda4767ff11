using UnityEngine;

public class DisableStuffForWeb : MonoBehaviour {
}
