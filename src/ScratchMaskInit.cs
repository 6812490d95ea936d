using UnityEngine;

/// <summary>
/// Allocates and clears a scratch mask on Awake.
/// </summary>
public class ScratchMaskInit : MonoBehaviour
{
    [HideInInspector]
    public RenderTexture mask;

    void Awake()
    {
        // Create a 56x56 RenderTexture to hold the mask
        mask = new RenderTexture(56, 56, 0, RenderTextureFormat.ARGB32);
        mask.filterMode = FilterMode.Point;
        mask.wrapMode = TextureWrapMode.Clamp;
        mask.Create();

        // Fill it with zero (no reveal yet)
        RenderTexture.active = mask;
        GL.Clear(true, true, Color.black);
        RenderTexture.active = null;
    }
}
