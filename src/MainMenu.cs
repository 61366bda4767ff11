/*
 * Plays the attached animation for 1.6 seconds after Start, then stops it once.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	float cAnim = 0;

	Animation ani;
	bool animating;
	void Start ()
	{
		cAnim = 0;
		ani = GetComponent<Animation>();
		animating = true;
	}
	void Update ()
	{
		if(animating){
			cAnim += Time.deltaTime;
			if(cAnim > 1.6f)
			{
				ani.Stop();
				animating = false;
			}
		}
	}
}
