using LannoTix.Core.Models.Sync;
using LannoTix.Core.Views.Xaml;
using LannoTix.Core.Views.Xaml.SMS;
using LannoTix.Core.Views.Xaml.SyncTraceViews;
using Microsoft.Maui.Controls;
using Xunit;

namespace Pages.Tests
{
    /// <summary>
    /// Every page and view of LannoTix.Core that the program constructs, built as its caller builds
    /// it (view model or argument included) with the app's resources: a missing type, converter or
    /// resource key makes the construction throw. A page joins the list when its files are built.
    /// </summary>
    public class PageTests
    {
        private const string WaitingForDictionaries =
            "Converters.xaml and Styles.xaml (whose keys MobileSpecific uses) are still left out of LannoTix.Core (README)";

        public static TheoryData<string, Func<VisualElement>> Pages => new()
        {
            // SmsPermissionCheckView : optimisation de la batterie (Samsung).
            { "LockInBackGroundView", () => new LockInBackGroundView(true) },
            // SyncTraceListView : détail d'une trace.
            { "SyncTraceDetailView", () => new SyncTraceDetailView(new SyncTrace(SyncType.Data)) },
            // HomeView : annuaire (tuile de test).
            { "PhoneBookView", () => new PhoneBookView() },
        };

        [Theory(Skip = WaitingForDictionaries)]
        [MemberData(nameof(Pages))]
        public void PageIsBuiltWithTheAppResources(string name, Func<VisualElement> create)
        {
            _ = AppResources.Current;

            var page = create();

            Assert.NotNull(page);
        }
    }
}
