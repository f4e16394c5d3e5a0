using System;

namespace LannoTix.Core.Views.Effects;

/// <summary>
/// Arguments of a TouchActionEventHandler.
/// </summary>
public class TouchActionEventArgs : EventArgs
{
}
