/*
 * Once at Start, moves the object sideways to a fraction of the camera's visible half-width at the
 * object's depth, adjusted for the screen aspect.
 */
using UnityEngine;

public class  cameraGuiAllign : MonoBehaviour
{
	public bool doHorisontal;
	public float horisontal;
	public bool doVertical;
	public float vertical;

	public float horisontalShift;
	public float verticalShift;

	public float camFOV = 30;

	// Use this for initialization
	void  Start ()
	{	
		Vector3 _position = transform.localPosition;
	
		float aspect = (float)Screen.width/Screen.height;
		if(doHorisontal)
		{
			// Example: FOV 30, z 10, aspect 16/9, horisontal 1 gives tan 15° * 10 ≈ 2.68, times
			// 1.78 ≈ 4.76, then horisontalShift is added.
			float hor = Mathf.Tan(camFOV*Mathf.Deg2Rad/2)*_position.z;
			hor *= aspect;
			hor *= horisontal;
			hor += horisontalShift;
      
			transform.localPosition = new Vector3(hor, _position.y , _position.z);
		}
	}
}
