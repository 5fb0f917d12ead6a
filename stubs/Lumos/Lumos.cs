// Stands in for the Lumos analytics plug-in: records the events (kept in Events, logged).
using System.Collections.Generic;
using UnityEngine;

public class Lumos
{
	public static readonly List<string> Events = new List<string>();

	public static void Event(string name)
	{
		Events.Add(name);
		Debug.Log("Lumos event: " + name);
	}
}
