/*
 * A content page with helpers that trim the navigation stack before going back.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.PagesBase;

public class PageBase : ContentPage
{
    public Task ShellBackToRoot()
    {
        // Index 1 is removed until only two pages remain: Root, A, B, Current loses A and B, and
        // then the stack pops to Root.
        while (Navigation.NavigationStack.Count > 2)
        {
            var pageIntermediaire = Navigation.NavigationStack[1];
            Navigation.RemovePage(pageIntermediaire);
        }

        return App.InvokeOnMainThreadAsync(() =>
                                               Navigation.PopToRootAsync()
        );
    }

    /// <summary>
    ///     Navigation.PopAsync() après retrait des pages intermédiaires précédant la page de type T
    /// </summary>
    public Task ShellBackTo<T>()
    {
        while (Navigation.NavigationStack.Count > 2)
        {
            // Only index 1 is checked, so trimming stops as soon as a T sits right after the root,
            // or when two pages remain.
            var s = Navigation.NavigationStack[1];

            if (s is T)
            {
                break;
            }

            Navigation.RemovePage(s);
        }

        return App.InvokeOnMainThreadAsync(() =>
                                               Navigation.PopAsync()
        );
    }
}
