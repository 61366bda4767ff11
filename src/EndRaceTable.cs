/*
 * Fills row racer{pos} of the end-race table with an icon tint, the race time and the best lap.
 */
using UnityEngine;

public class EndRaceTable : MonoBehaviour {
	
	public void setTime(int pos, float time, float best, Color col)
	{
		transform.FindChild("racer"+pos).FindChild("ico").GetComponent<UISprite>().color = col;
		transform.FindChild("racer"+pos).FindChild("lbl_time").GetComponent<UILabel>().text = MathExt.formatTime(time);
		transform.FindChild("racer"+pos).FindChild("lbl_bestlap").GetComponent<UILabel>().text = MathExt.formatTime(best);
	}
	
}
