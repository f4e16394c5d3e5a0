/*
 * Reports whether a page is on its own navigation's modal stack, comparing by reference; an empty
 * stack gives false.
 */
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Extensions
{
    public static class PageExtensions
    {
        public static bool IsModal(this Page page)
        {
            for (int i = 0; i < page.Navigation.ModalStack.Count; i++)
            {
                if (page == page.Navigation.ModalStack[i])
                    return true;
            }

            return false;
        }
    }
}
