/*
 * Sets an HDR color on the sprite's _Emission property through a MaterialPropertyBlock, changing
 * this renderer's glow without editing the shared material.
 */
using UnityEngine;

public class EmporiumScreen : MonoBehaviour
{
    private SpriteRenderer screen;
    private MaterialPropertyBlock mpb;

    [ColorUsage(false, true)]
    [SerializeField] private Color glowColor = new Color(0f, 2f, 2f); // HDR cyan

    void Start()
    {
        if (screen == null)
        {
            screen = GetComponent<SpriteRenderer>();
        }
        
        SetGlow(glowColor);
    }

    public void SetGlow(Color hdrColor)
    {
        // screen is assigned only in Start, so SetGlow must not run before it.
        if (mpb == null) mpb = new MaterialPropertyBlock();

        screen.GetPropertyBlock(mpb);
        mpb.SetColor("_Emission", hdrColor);
        screen.SetPropertyBlock(mpb);
    }
}
