/*
 * Gives the camera a drifting handheld sway. Start records the rest rotation and local position
 * and registers the camera as Globals.mainCamera. Each LateUpdate then damps rotation and position
 * toward random targets within drunkRotation and drunkPosition of that rest pose, drawing a new
 * target once the current one is nearly reached. setOriginalRotation and setOriginalPosition move
 * the rest pose around which later targets are drawn.
 */
using UnityEngine;

public class HandHoldCameraFX : MonoBehaviour {

	
	// enable
	public bool isEnabled = true;

	// rotation settings
    public Vector3 drunkRotation;
	/// <summary>
	/// Smoothing time passed to the damping calls; larger values make the sway slower.
	/// </summary>
	public float angSmooth = 1.0f;
		
	// position settings
	public Vector3 drunkPosition;
	public float posSmooth = 1.0f;
	
	// original values
	protected Quaternion originalRot;
	protected Quaternion desiredDrunkRot;
	
	protected Vector3 originalPos;
	protected Vector3 desiredPos;
	
	// velocity info
	// use these to tell the damping system to continue at the previous speed
	private float xDrunkVel, yDrunkVel, zDrunkVel, wDrunkVel;
	private float xPosVel, yPosVel, zPosVel;
	
	// Use this for initialization
	void Start () 
	{
		// Flare billboards aim at the transform stored here.
		Globals.mainCamera = transform;
		originalRot = transform.rotation;
		originalPos = transform.localPosition;
		
		nextDir();
		nextPos();
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if (isEnabled)
		{
			Quaternion newDrunk = transform.rotation;
	        newDrunk.x = Mathf.SmoothDampAngle( newDrunk.x, desiredDrunkRot.x, ref xDrunkVel, angSmooth );
	        newDrunk.y = Mathf.SmoothDampAngle( newDrunk.y, desiredDrunkRot.y, ref yDrunkVel, angSmooth );
	        newDrunk.z = Mathf.SmoothDampAngle( newDrunk.z, desiredDrunkRot.z, ref zDrunkVel, angSmooth );
	        newDrunk.w = Mathf.SmoothDampAngle( newDrunk.w, desiredDrunkRot.w, ref wDrunkVel, angSmooth );
	        transform.rotation = newDrunk;
		
			// force switch when close enough
			if (Quaternion.Angle(transform.rotation, desiredDrunkRot) < 0.1f)
				nextDir();
						
						
						
			Vector3 newPos = transform.localPosition;
	        newPos.x = Mathf.SmoothDamp( newPos.x, desiredPos.x, ref xPosVel, posSmooth);
	        newPos.y = Mathf.SmoothDamp( newPos.y, desiredPos.y, ref yPosVel, posSmooth );
	        newPos.z = Mathf.SmoothDamp( newPos.z, desiredPos.z, ref zPosVel, posSmooth );
	        transform.localPosition = newPos;
			
			// calc new if close to desired one
			if (Vector3.Distance(transform.localPosition, desiredPos) < 0.01f)
				nextPos();
		}
	}
	
	// next random direction
	private void nextDir()
	{
		// save this 
		Quaternion prevRot = transform.rotation;
		
		
		// The transform serves as scratch space: it is set to the rest pose, rotated, read, then
		// restored, so nothing visible changes this frame.
		transform.rotation = originalRot;
		
		// Each axis gets a random angle in plus or minus its drunkRotation value, about the
		// camera's own axes; x of 2 gives -2 to 2 degrees.
		transform.Rotate(drunkRotation.x * (Random.value*2-1), 
						 drunkRotation.y * (Random.value*2-1), 
						 drunkRotation.z * (Random.value*2-1));
	
		desiredDrunkRot = transform.rotation;
		
		transform.rotation = prevRot;
	}
	
	private void nextPos()
	{
		// save this
		Vector3 prevPos = transform.localPosition;
		
		transform.localPosition = originalPos;
		
		// Translate moves along the camera's own axes, so the offset is relative to the rest
		// position in local space.
		transform.Translate(drunkPosition.x * (Random.value*2-1), 
						    drunkPosition.y * (Random.value*2-1), 
						    drunkPosition.z * (Random.value*2-1));
		
		desiredPos = transform.localPosition;
		
		transform.localPosition = prevPos;
	}
	
	public void setOriginalRotation(Quaternion r)
	{
		originalRot = r;
	}
	
	public void setOriginalPosition(Vector3 p)
	{
		originalPos = p;
	}
}
