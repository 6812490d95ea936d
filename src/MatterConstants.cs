/*
 * Holds a static MatterType-to-MatterData dictionary, which Awake replaces with a new empty one.
 */
using System.Collections.Generic;
using UnityEngine;



public class MatterConstants : MonoBehaviour
{
    public static Dictionary<MatterType, MatterData> matterDict;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        matterDict = new Dictionary<MatterType, MatterData>();
    }

}
