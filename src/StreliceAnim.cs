/*
 * Scrolls the texture of the renderer's second shared material in steps of one eighth, mirroring
 * it horizontally on reversed tracks. Because the material is shared, every renderer using it
 * scrolls together.
 */
using UnityEngine;

public class StreliceAnim : MonoBehaviour
{
    float elapsed;
    float shift = 0;
    public float spd = 0.125f;

    // Use this for initialization
    void Start ()
    {
        // A negative x scale mirrors both _MainTex and _Illum when the track runs reversed.
        if (GameObject.Find("WaypointMaster").GetComponent<RaceData>().reversed)
        {
            renderer.sharedMaterials[1].SetTextureScale("_MainTex", new Vector2(-1f, 1));
            renderer.sharedMaterials[1].SetTextureScale("_Illum", new Vector2(-1f, 1));
        }
        else
        {
            renderer.sharedMaterials[1].SetTextureScale("_MainTex", new Vector2(1f, 1));
            renderer.sharedMaterials[1].SetTextureScale("_Illum", new Vector2(1f, 1));
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
	    elapsed += Time.deltaTime;
	    // Every spd seconds the offset advances 0.125 and wraps to 0 after eight steps; leftover
	    // time carries into the next step.
	    if (elapsed > spd)
	    {
	        elapsed = elapsed - spd;
	        shift = shift + 0.125f;
	        if (shift >= 1)
	        {
	            shift = 0;
	        }
	    }
	    renderer.sharedMaterials[1].SetTextureOffset("_MainTex", new Vector2(shift, 0f));
	    renderer.sharedMaterials[1].SetTextureOffset("_Illum", new Vector2(shift, 0f));
	}
}
