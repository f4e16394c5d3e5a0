using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.UserControls;

/// <inheritdoc />
public partial class PermissionPanel : Grid
{
    /// <inheritdoc />
	public PermissionPanel() {
		// The panel starts hidden from its XAML; callers must set IsVisible and wire the exposed
		// buttons themselves.
		InitializeComponent();
	}

    /// <summary>
    /// The Accept Button
    /// </summary>
    public Button AcceptButton => InnerAcceptButton;

    /// <summary>
    /// The Deny button
    /// </summary>
    public Button DenyButton => InnerDenyButton;

    /// <summary>
    /// The Permission message
    /// </summary>
    public Label PermissionLabel => PermissionMessage;
}
