/*
 * Component that carries a string identifier on a game object.
 */
using UnityEngine;

public class listBoxItem : MonoBehaviour
{
  public string Id;
}
