using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Views.CustomRenderers;

/// <summary>
/// Button of a group of tabs: Position tells the platform which ends to round (the left one, the
/// right one, or none for a middle tab).
/// </summary>
public class RoundedButton : Button
{
    public static readonly BindableProperty PositionProperty =
        BindableProperty.Create(nameof(Position), typeof(ButtonPosition), typeof(RoundedButton), ButtonPosition.Left);

    public ButtonPosition Position
    {
        get => (ButtonPosition)GetValue(PositionProperty);
        set => SetValue(PositionProperty, value);
    }
}
