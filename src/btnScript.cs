/*
 * A 3D-text button driven by mouse events on its collider. It shows either a fixed label or, when
 * switchBtn is set, a prefix plus On/Off text. It plays hover and click sounds only when sound is
 * enabled, and on click passes clickAction and switchState to MenuBtnActions.doAction.
 */
using UnityEngine;

public class btnScript : MonoBehaviour {
    public string txt = string.Empty;
    public string clickAction = string.Empty;
    public TextMesh txtMesh;
    public Transform btn;
    public bool switchBtn = false;
    public string swchBtnString = "Switch: ";
    public string swchBtnString_true = "On";
    public string swchBtnString_false = "Off";
    public bool switchState = true;

    public bool customColors = false;
    public Color txtColor;
    public Color txtHLcolor;

    public AudioClip overSnd;
    public AudioClip clickSnd;

    protected float clicked = 0.0f;
    protected Color txtcolor;
    protected bool selected = false;

    // Use this for initialization
    void Start () {
        // A "soundToggle" button starts from the current global sound setting.
        if (clickAction == "soundToggle") switchState = Globals.soundEnabled;
        showText();
    }
    
    // Update is called once per frame
    void Update () {

    }

    void OnMouseEnter()
    {    
        // Hover colours are applied only when customColors is set.
        if (customColors) txtMesh.color = txtHLcolor;
        playSnd(overSnd);
    }

    void OnMouseExit()
    {    
        if (customColors) txtMesh.color = txtColor;
    }

    void OnMouseDown()
    {    
        playSnd(clickSnd);
        if (switchBtn)
        {
            // The state flips and the label refreshes before doAction receives the new state.
            switchState = !switchState;
            showText();
        }
        MenuBtnActions.doAction(clickAction, switchState);
    }

    void showText()
    {
        if (switchBtn)
            txtMesh.text = swchBtnString + (switchState ? swchBtnString_true : swchBtnString_false);
        else
            txtMesh.text = txt;
    }

    void playSnd(AudioClip snd)
    {
        // Plays through this object's AudioSource component.
        if (snd != null && Globals.soundEnabled)
            GetComponent<AudioSource>().PlayOneShot(snd);
    }
}
