/*
 * Restarts the current scene by reloading the level at its loaded index.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoReloadController")]
public class tk2dDemoReloadController : MonoBehaviour
{
    private void Reload()
    {
        Application.LoadLevel(Application.loadedLevel);
    }
}
