using System.Reflection;
using System.Xml.Linq;
using LannoTix.Core.Resources.Styles;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Pages.Tests
{
    /// <summary>
    /// The application resources as the SMS app's App.xaml merges them (its Colors.xaml, then
    /// LannoTix.Core's Converters, Styles and Templates, then the converters App.xaml declares in
    /// line, read from App.xaml itself), then MobileSpecific as App's constructor adds it. Built once;
    /// a dictionary that fails fails every page.
    /// </summary>
    internal static class AppResources
    {
        private static readonly Lazy<Application> App = new(() =>
        {
            var app = new Application();
            Application.Current = app;
            var merged = app.Resources.MergedDictionaries;
            var smsApp = typeof(Calnotia.SmsApp.Resource).Assembly;
            merged.Add(FromSource(smsApp, "src/Resources/Styles/Colors.xaml"));
            merged.Add(new Converters());
            merged.Add(new Styles());
            merged.Add(new Templates());
            merged.Add(InLine(smsApp, "src/App.xaml"));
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

        /// <summary>The last dictionary App.xaml merges, written in the file itself, loaded from its XAML.</summary>
        private static ResourceDictionary InLine(Assembly assembly, string path)
        {
            var id = assembly.GetCustomAttributes<XamlResourceIdAttribute>().Single(x => x.Path == path);
            using var reader = new StreamReader(assembly.GetManifestResourceStream(id.ResourceId)!);
            var xaml = XDocument.Parse(reader.ReadToEnd());
            XNamespace maui = "http://schemas.microsoft.com/dotnet/2021/maui";
            var inline = xaml.Descendants(maui + "ResourceDictionary.MergedDictionaries").Single().Elements(maui + "ResourceDictionary").Last();
            foreach (var ns in xaml.Root!.Attributes().Where(x => x.IsNamespaceDeclaration))
                inline.SetAttributeValue(ns.Name, ns.Value);
            return new ResourceDictionary().LoadFromXaml(inline.ToString());
        }
    }
}
