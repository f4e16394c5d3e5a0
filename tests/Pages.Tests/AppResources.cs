using System.Reflection;
using LannoTix.Core.Resources.Styles;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Pages.Tests
{
    /// <summary>
    /// The application resources as the SMS app's App.xaml merges them (its Colors.xaml, then
    /// LannoTix.Core's Converters, Styles and Templates), then MobileSpecific as App's constructor
    /// adds it. Built once; a dictionary that fails fails every page.
    /// </summary>
    internal static class AppResources
    {
        private static readonly Lazy<Application> App = new(() =>
        {
            var app = new Application();
            Application.Current = app;
            var merged = app.Resources.MergedDictionaries;
            merged.Add(FromSource(typeof(Calnotia.SmsApp.Resource).Assembly, "src/Resources/Styles/Colors.xaml"));
            merged.Add(Core("Converters"));
            merged.Add(Core("Styles"));
            merged.Add(new Templates());
            merged.Add(new MobileSpecific());
            return app;
        });

        public static Application Current => App.Value;

        /// <summary>A dictionary the app loads with Source="…": the type XamlC compiled for that file.</summary>
        private static ResourceDictionary FromSource(Assembly assembly, string path)
        {
            var id = assembly.GetCustomAttributes<XamlResourceIdAttribute>().Single(x => x.Path == path);
            return (ResourceDictionary)Activator.CreateInstance(id.Type)!;
        }

        /// <summary>LannoTix.Core.Resources.Styles.{name}, named so that this file builds while the dictionary is left out.</summary>
        private static ResourceDictionary Core(string name)
        {
            var type = typeof(MobileSpecific).Assembly.GetType("LannoTix.Core.Resources.Styles." + name)
                       ?? throw new InvalidOperationException(name + ".xaml is not built into LannoTix.Core");
            return (ResourceDictionary)Activator.CreateInstance(type)!;
        }
    }
}
