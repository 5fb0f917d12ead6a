// Stands in for 2D Toolkit's tk2dTextMesh: the screen shows the text as of the last Commit().
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	string committed;

	public void Commit()
	{
		committed = text;
	}

	// What the screen shows: a text never committed (e.g. set by a prefab) shows as it is.
	public string ShownText
	{
		get { return committed ?? text; }
	}
}
