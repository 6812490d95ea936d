/// <summary>
/// Element that reports whether it has a tooltip and supplies both a basic and an advanced RichText
/// tooltip.
/// </summary>
public interface TooltipListener : PixelElement
{
    bool HasTooltip();

    RichText GetTooltip();

    RichText GetTooltipAdvanced();
}
