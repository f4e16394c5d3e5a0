/*
 * Image subclass that adds no members of its own.
 */
namespace LannoTix.Core.Views.UserControls;

public class BluredImage : Microsoft.Maui.Controls.Image
{
}
