// Stands in for 2D Toolkit's tk2dCamera (1.x): drives the Camera on its object from a native
// 1536x2048 resolution, zoomScale and viewportRegion, every frame.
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
		camera.orthographicSize = ScaledResolution.y / 2f / zoomScale;
		if (viewportRegion.z > 0f && viewportRegion.w > 0f)
			camera.pixelRect = new Rect(viewportRegion.x, viewportRegion.y, viewportRegion.z, viewportRegion.w);
	}
}
