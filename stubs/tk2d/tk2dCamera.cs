// Stands in for 2D Toolkit's tk2dCamera (1.x): drives the Camera on its object every frame. Its projection
// puts the camera's position at the screen's lower-left corner, one native unit (of 1536x2048) per
// ScaledResolution/Screen pixels, divided by zoomScale; viewportRegion (native units, scaled by zoomScale)
// becomes the camera's pixelRect.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera inst;
	public float zoomScale = 1f;
	public Vector4 viewportRegion;

	public Vector2 ScaledResolution
	{
		get { return new Vector2(1536f, 2048f); }
	}

	void Awake()
	{
		if (inst == null)
			inst = this;
		Apply();
	}

	void Update()
	{
		Apply();
	}

	void Apply()
	{
		float pixelsPerUnit = Screen.height / ScaledResolution.y * zoomScale;
		camera.originAtScreenCorner = true;
		if (viewportRegion.z > 0f && viewportRegion.w > 0f)
			camera.pixelRect = new Rect(viewportRegion.x * pixelsPerUnit, viewportRegion.y * pixelsPerUnit, viewportRegion.z * pixelsPerUnit, viewportRegion.w * pixelsPerUnit);
		camera.orthographicSize = camera.pixelRect.height / pixelsPerUnit / 2f;
	}
}
