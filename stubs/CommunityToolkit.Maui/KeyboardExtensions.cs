// Stand-in for CommunityToolkit.Maui's KeyboardExtensions (package CommunityToolkit.Maui, not served here).
// With no soft keyboard, hiding it means taking the focus off the input, which is what closes it on a device.
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class KeyboardExtensions
    {
        /// <summary>
        /// Retire le focus de la saisie ; true si elle l'avait (le clavier était ouvert).
        /// </summary>
        public static ValueTask<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            if (targetView is not VisualElement element || !element.IsFocused)
            {
                return ValueTask.FromResult(false);
            }

            element.Unfocus();
            return ValueTask.FromResult(true);
        }
    }
}
