/*
 * Base component with formatted printing and delayed callbacks. ExecuteAfter stores each action
 * under a key built from the current ticks plus a random offset, then runs and removes it from a
 * coroutine on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonoBehaviourEx : MonoBehaviour
{
    public static void print(string s, params object[] args)
    {
        MonoBehaviour.print( string.Format(s, args));
    }

    Dictionary<long, Action> actions = new Dictionary<long, Action>();

    public void ExecuteAfter(float seconds, Action action)
    {
        int randomness = UnityEngine.Random.Range(0, 100000);
        long name = System.DateTime.Now.Ticks + randomness;
        actions[name] = action;
        StartCoroutine(coWait(seconds, name));
    }

    IEnumerator coWait(float seconds, long name){
        yield return new WaitForSeconds(seconds);
        actions[name]();
        actions.Remove(name);
    }

    void ExecuteAction2(){
        callbackForExecuteAfter();
    }
    
    private Action callbackForExecuteAfter;
    /// <summary>
    /// Holds a single callback, so a second call before the first fires replaces it; Invoke finds
    /// ExecuteAction by name.
    /// </summary>
    public void ExecuteAfter_depr(float seconds, Action action)
    {
        callbackForExecuteAfter = action;
        Invoke("ExecuteAction", seconds);
    }
    void ExecuteAction(){
        callbackForExecuteAfter();
    }
}
