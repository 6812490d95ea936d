using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Febucci.UI;
using UnityEngine.Events;
using Febucci.UI.Core;
using Febucci.UI.Effects;

public class GraphHandler : MonoBehaviour{
    /// <summary>
    /// Null until the first Awake. Each Awake replaces it with a new empty list, dropping any
    /// entries already added.
    /// </summary>
    public static List<GraphNodeWindow> windowGraphNodeRoots { get; private set;}

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private void Awake(){
        windowGraphNodeRoots = new List<GraphNodeWindow>();
    }
    
    // Start is called before the first frame update
    void Start(){
        
    }

    // Update is called once per frame
    void Update(){
        
    }
}
