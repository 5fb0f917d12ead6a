/*
 * Attaches a string Id and an arbitrary object to a GameObject for other scripts to read.
 */
using UnityEngine;

public class dataBag : MonoBehaviour {
	public string Id;
	public object Obj;
}
