/*
 * Android application class: the runtime-handle constructor passes straight to its base, and the
 * MAUI app is built by MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.Runtime;

namespace Calnotia.SmsApp;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
