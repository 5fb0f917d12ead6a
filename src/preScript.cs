/*
 * Loads the save data and migrates it when this object wakes.
 */
using UnityEngine;

public class preScript : MonoBehaviour
{
    #region Methods

    private void Awake()
    {
        SaveGame.Load();
        SaveGame.EnsureMigrated();
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
    }

    #endregion
}
