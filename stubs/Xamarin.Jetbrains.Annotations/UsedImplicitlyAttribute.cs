// Stand-in for the UsedImplicitly annotation in namespace Xamarin.Jetbrains.Annotations (package Xamarin.Jetbrains.Annotations,
// not served here): marks a member used only through reflection or bindings, for code analysis; it does nothing at run time.
using System;

namespace Xamarin.Jetbrains.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
