/*
 * Delegate signature for touch action events, taking the sender and TouchActionEventArgs.
 */
namespace LannoTix.Core.Views.Effects;

public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
