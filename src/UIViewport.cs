/*
 * Each frame, projects two markers through a source camera and crops this camera's viewport to the
 * screen rectangle between them, shrinking orthographic size in proportion to the rectangle's
 * height.
 */
using UnityEngine;

/// <summary>
/// This script makes it easy to crop the camera's viewport to a selected area relative to two transforms' positions (such as walls).
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera		sourceCamera;
	public Transform	topLeft;
	public Transform	bottomRight;
	public float		fullSize = 1.0f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if(sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport rects are normalized from the bottom-left, so tl (100,600) and br (500,200)
			// on a 1000x800 screen give x 0.1, y 0.25, width 0.4, height 0.5.
			Rect rect = new Rect(
				tl.x / Screen.width,
				br.y / Screen.height,
				(br.x - tl.x) / Screen.width,
				(tl.y - br.y) / Screen.height);

			float size = fullSize * rect.height;
			
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
