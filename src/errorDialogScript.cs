/*
 * Shows an error dialog parented to the camera's center anchor. ShowMessage sets the text and
 * decides whether the exit button quits the application or only destroys the dialog.
 */
using UnityEngine;

public class errorDialogScript : MonoBehaviourEx {
	
	bool requireExit;

	// Use this for initialization
	void Start () {
		transform.parent = tk2dCamera.inst.transform.FindChild("CenterAnchor");
		transform.localPosition = new Vector3(0, 0, -5);

	}

	public void ShowMessage(string s, bool requireExit){
		this.requireExit = requireExit;
		Util.UpdateText(transform.FindChild("messageText").GetComponent<tk2dTextMesh>(), s);
	}


	void HandleExitButton(){
		// requireExit defaults to false, so without a ShowMessage call the button only closes the
		// dialog.
		if (requireExit){
			ExecuteAfter(0.5f, () => {
				print("forced exit");
				Application.Quit();
			});
		}
		else{
			Destroy(gameObject);
		}
	}
}
