/*
 * Empty ViewCell subclass that adds no members of its own.
 */
namespace LannoTix.Core.Views.Renderers;

public class ViewCellWithArrow : ViewCell
{
}
