/*
 * Keeps one persistent snap menu object and switches it between a shown child and a hidden child.
 * The static Show records the wanted state in IsShowing. If no instance exists yet, it loads the
 * SnapScene level additively, and the new instance's Awake applies the shown state.
 */
using UnityEngine;

public class WinStoreSnapMenu : MonoBehaviour
{

	[SerializeField]
	GameObject _showState;
	[SerializeField]
	GameObject _hideState;

	static WinStoreSnapMenu _instance = null;
	
	public static bool IsShowing { get; private set; }
	
	void Awake()
	{
		// Any later copy destroys itself and stops here, so _instance keeps the first one.
		if(_instance != null)
		{ 
			Debug.Log("Destroying duplicate Metro Menu");
			Object.Destroy(gameObject);
			return;
		}
		
		_instance = this;
		
		Object.DontDestroyOnLoad(gameObject);

		if (IsShowing)
		{
			_showState.SetActive(true);
			_hideState.SetActive(false);
		}
	}
	
	public static void Show(bool show)
	{
		if(show == IsShowing)
			return;
		
		IsShowing = show;
		
		if(_instance == null)
		{
			Application.LoadLevelAdditive("SnapScene");
		}
		else
		{
			_instance._showState.SetActive(show);
			_instance._hideState.SetActive(!show);
		}
	}
}
