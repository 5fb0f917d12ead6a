// Stands in for 2D Toolkit's tk2dButton: a finger released over its own collider (as seen by the
// topmost camera holding the point) raises ButtonPressedEvent and sends messageName to targetObject.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);
	public event ButtonHandlerDelegate ButtonPressedEvent;

	public GameObject targetObject;
	public string messageName;
	public float targetScale = 1.1f;

	// One ray per release, so a button that appears under the finger during this frame is not hit.
	static int rayFrame = -1;
	static Collider rayHit;

	void Update()
	{
		if (!Input.GetMouseButtonUp(0))
			return;
		Collider hit = ColliderUnderFinger();
		if (hit == null || hit != collider)
			return;
		if (ButtonPressedEvent != null)
			ButtonPressedEvent(this);
		if (targetObject != null && !string.IsNullOrEmpty(messageName))
			targetObject.SendMessage(messageName, SendMessageOptions.DontRequireReceiver);
	}

	static Collider ColliderUnderFinger()
	{
		if (rayFrame == Time.frameCount)
			return rayHit;
		rayFrame = Time.frameCount;
		rayHit = null;
		Vector3 point = Input.mousePosition;
		Camera top = null;
		foreach (Camera cam in Camera.allCameras)
		{
			if (cam.pixelRect.Contains(point) && (top == null || cam.depth > top.depth))
				top = cam;
		}
		RaycastHit hit;
		if (top != null && Physics.Raycast(top.ScreenPointToRay(point), out hit, float.PositiveInfinity))
			rayHit = hit.collider;
		return rayHit;
	}
}
