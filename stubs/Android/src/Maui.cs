// Stands in for the Android-only parts of MAUI (Microsoft.Maui.dll for net10.0-android): the
// application and activity the app derives from, Platform's Android members, and the Android
// views and renderers LannoTix.Core's Android files build on.
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidStandIn;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    /// <summary>The app's Application: OnCreate builds the MAUI app and creates its IApplication, as MAUI does.</summary>
    public abstract class MauiApplication : Android.App.Application
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
            Current = this;
        }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; protected set; }

        public IApplication Application { get; protected set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            // Platform.Init : les services Essentials de l'appareil, avant que l'app ne les lise.
            AndroidStandIn.Essentials.Install();
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            Application = Services.GetRequiredService<IApplication>();
            // SetApplicationHandler : le contexte MAUI de l'app (ses services, dont les animations).
            var handler = new ApplicationHandler();
            handler.SetMauiContext(new MauiContext(Services));
            Application.Handler = handler;
            base.OnCreate();
        }

        /// <summary>MAUI's application handler without a native view: it carries the app's MauiContext.</summary>
        private sealed class ApplicationHandler : Microsoft.Maui.Handlers.ElementHandler<IApplication, object>
        {
            public ApplicationHandler() : base(ElementMapper) { }

            protected override object CreatePlatformElement() => new object();
        }
    }

    /// <summary>The app's activity: OnCreate creates the MAUI window of the app's first page.</summary>
    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>The MAUI window this activity shows.</summary>
        public IWindow MauiWindow { get; private set; }

        protected internal override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var mauiApp = MauiApplication.Current;
            MauiWindow = mauiApp.Application.CreateWindow(new ActivationState(new MauiContext(mauiApp.Services)));
            MauiWindow.Created();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            MauiWindow?.Resumed();
            MauiWindow?.Activated();
        }

        protected internal override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>Platform's Android members (Platform itself is declared by MAUI's net10.0 assembly).</summary>
    public static class PlatformAndroidExtensions
    {
        public const string ActionAppAction = "ACTION_XE_APP_ACTION";
        public const string ExtraAppActionId = "EXTRA_XE_APP_ACTION_ID";
        public const string ExtraAppActionTitle = "EXTRA_XE_APP_ACTION_TITLE";
        public const string ExtraAppActionSubtitle = "EXTRA_XE_APP_ACTION_SUBTITLE";
        public const string ExtraAppActionIcon = "EXTRA_XE_APP_ACTION_ICON";

        extension(Platform)
        {
            public static Context AppContext => Android.App.Application.Context;

            public static Activity CurrentActivity => Phone.CurrentActivity;

            public static void OnResume(Activity activity = null)
            {
                if (activity != null)
                    Phone.CurrentActivity = activity;
                HandleAppAction(activity?.Intent);
            }

            public static void OnNewIntent(Intent intent) => HandleAppAction(intent);
        }

        /// <summary>An intent from an app-action shortcut raises AppActions.OnAppAction.</summary>
        private static void HandleAppAction(Intent intent)
        {
            if (intent?.Action != ActionAppAction)
                return;
            var id = intent.GetStringExtra(ExtraAppActionId);
            if (string.IsNullOrEmpty(id))
                return;
            AndroidStandIn.Essentials.AppActions.Activate(new AppAction(id, intent.GetStringExtra(ExtraAppActionTitle) ?? id,
                intent.GetStringExtra(ExtraAppActionSubtitle), intent.GetStringExtra(ExtraAppActionIcon)));
        }
    }
}

namespace Microsoft.Maui.Platform
{
    public static class MauiContextAndroidExtensions
    {
        extension(IMauiContext context)
        {
            /// <summary>The Android context of the MAUI context: the current activity, or the application.</summary>
            public Context Context => (Context)Phone.CurrentActivity ?? Android.App.Application.Context;
        }
    }

    public class MauiScrollView : AndroidX.Core.Widget.NestedScrollView
    {
        public MauiScrollView(Context context) : base(context) { }

        public MauiScrollView(Context context, Android.Util.IAttributeSet attrs) : base(context) { }

        public MauiScrollView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context) { }

        protected MauiScrollView(nint javaReference, JniHandleOwnership transfer) : base(null) { }
    }
}

namespace Microsoft.Maui.Controls.Handlers.Compatibility
{
    public abstract class VisualElementRenderer<TElement> : Android.Views.ViewGroup
        where TElement : Microsoft.Maui.Controls.View
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        protected virtual void OnElementChanged(Microsoft.Maui.Controls.Platform.ElementChangedEventArgs<TElement> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TElement, TPlatformView> : VisualElementRenderer<TElement>
        where TElement : Microsoft.Maui.Controls.View
        where TPlatformView : Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        protected ViewRenderer(Context context, IPropertyMapper mapper, CommandMapper commandMapper = null) : base(context) { }

        public TPlatformView Control { get; private set; }

        protected void SetNativeControl(TPlatformView control) => Control = control;
    }
}
