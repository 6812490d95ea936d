using UnityEngine;

/// <summary> Used for dynamic tooltip, allows implemenation from the interface owner side instead of the container side</summary>
public abstract class TooltipInterface : MonoBehaviour { // monobehavior so can attach
    
    /// <summary> What tooltip will be displayed </summary>
    public abstract string GetTooltip();
    
    /// <summary>  Whether the tooltip will dipslay or not </summary>
    public abstract bool IsTooltipEnabled();
}
