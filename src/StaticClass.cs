/*
 * Static helper whose call method only logs "Called" to the Unity console.
 */
using UnityEngine;


public class StaticClass
{

    public static void call()
    {
        Debug.Log("Called");
    }
}
