/*
 * Declares a private sealed nested class inside ReadVitaleView with an explicit, empty public
 * parameterless constructor.
 */
using LannoTix.Core.Interfaces.Billing;
using Calnotia.Billing;

namespace LannoTix.Core.Views.Xaml.Billing;

public partial class ReadVitaleView : ContentView, IContentPage
{
    private sealed partial class sa
    {
        /// <summary>
        /// The constructor body is empty and takes no arguments.
        /// </summary>
        public sa()
        {
        }
    }
}
