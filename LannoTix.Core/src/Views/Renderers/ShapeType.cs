/*
 * Shape kinds for rendering; Box is 0, the default value.
 */
namespace LannoTix.Core.Views.Renderers;

public enum ShapeType
{
    Box,
    Circle,
    CircleIndicator
}
