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

    }
    
    // Update is called once per frame
    void Update () {

    }

    void OnMouseEnter()
    {    
    }

    void OnMouseExit()
    {    
    }

    void OnMouseDown()
    {    
    }
}
