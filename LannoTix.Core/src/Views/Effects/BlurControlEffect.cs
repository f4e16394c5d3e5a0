namespace LannoTix.Core.Views.Effects;

/// <summary>
/// Blurs the element it is attached to, by Radius; the platform effect does the drawing.
/// </summary>
public class BlurControlEffect : RoutingEffect
{
    public double Radius { get; set; }
}
