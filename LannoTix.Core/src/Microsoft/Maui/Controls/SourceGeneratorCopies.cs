/*
 * Animates the text color of SearchBar and TimePicker controls toward a target color, and decides
 * whether a binding needs a setter. Each TextColorTo checks its inputs and builds one parent
 * Animation from four per-channel child animations. It commits that animation on the element and
 * returns a task that ends true when the animation finishes, or false when building or committing
 * throws an ArgumentException. The only state the child animations share is the element's
 * TextColor: each reads the current color and rewrites one channel, so the four updates combine
 * instead of overwriting each other.
 */
#pragma warning disable

using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;

namespace Microsoft.Maui.Controls
{
    /// <summary>
    /// Extension for SearchBar; TextColorTo is the entry point and the four Animation_ helpers
    /// supply its per-channel children.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    static class ColorAnimationExtensions_SearchBar
    {
        /// <param name="element">The View on which the function operates.</param>
        /// <param name="color">The Target color.</param>
        /// <param name="rate">The UI framework will try to honor this ms delay between screen refreshes.</param>
        /// <param name="length">The length of the animation.</param>
        /// <param name="easing">Specify other Easing functions. If null, will default to Easing.Linear</param>
        /// <param name="token">used to propagate notification that operations should be canceled.</param>
        public static Task<bool> TextColorTo(this SearchBar element, Microsoft.Maui.Graphics.Color color, uint rate = 16u, uint length = 250u, global::Microsoft.Maui.Easing easing = null, CancellationToken token = default)
        {
            // A token that is already cancelled throws OperationCanceledException here, before the
            // element is checked or changed.
            token.ThrowIfCancellationRequested();
            ArgumentNullException.ThrowIfNull(element, nameof(element));
            ArgumentNullException.ThrowIfNull(color, nameof(color));
        
            if (element is not ITextStyle)
            {
                throw new ArgumentException("Element must implement ITextStyle", nameof(element));
            }

            // The channel helpers read the start values from TextColor, so a null color is first
            // replaced with Transparent to give them a color to start from.
            if (element.TextColor is null)
            {
                element.TextColor = Microsoft.Maui.Graphics.Colors.Transparent;
            }
                
            TaskCompletionSource<bool> animationCompletionSource = new();
        
            try
            {
                // Each child covers 0.0 to 1.0 of the parent timeline, so all four channels move
                // together over the full length. Each child reads its start value now, at
                // construction, not when the animation begins.
                var animationToRun = new Animation
                {
                    { 0.0, 1.0, Animation_Red_SearchBar(element, color.Red) },
                { 0.0, 1.0, Animation_Green_SearchBar(element, color.Green) },
                { 0.0, 1.0, Animation_Blue_SearchBar(element, color.Blue) },
                { 0.0, 1.0, Animation_Alpha_SearchBar(element, color.Alpha) }
                };
        
                // The finished callback ignores both of its arguments, so the task result is true
                // whenever this callback runs.
                animationToRun.Commit(
                    owner: element,
                    name: nameof(TextColorTo),
                    rate: rate,
                    length: length,
                    easing: easing,
                    finished: (_, _) => animationCompletionSource.SetResult(true));
            }
            catch(ArgumentException exception)
            {
                // Only ArgumentException is caught; it is logged through Trace and reported as a
                // false result instead of being rethrown.
                Trace.WriteLine($"{exception.GetType().Name} thrown in {typeof(ColorAnimationExtensions_SearchBar).FullName}: {exception.Message}");
                animationCompletionSource.SetResult(false);
            }
                
            // WaitAsync cancels only the returned task when the token fires; the committed
            // animation keeps running on the element.
            return animationCompletionSource.Task.WaitAsync(token);
        }

        /// <summary>
        /// Interpolates red from its current value to the target and writes it back with the other
        /// channels taken from the latest TextColor. For example, a start of 0.2 and a target of
        /// 1.0 with linear easing gives 0.2 + (1.0 - 0.2) * 0.5 = 0.6 at the halfway point.
        /// </summary>
        internal static Animation Animation_Red_SearchBar(SearchBar element, float targetRed)
            => new(callback: v => element.TextColor = element.TextColor.WithRed(v), start: element.TextColor.Red, end: targetRed);
        internal static Animation Animation_Green_SearchBar(SearchBar element, float targetGreen)
            => new(callback: v => element.TextColor = element.TextColor.WithGreen(v), start: element.TextColor.Green, end: targetGreen);
        internal static Animation Animation_Blue_SearchBar(SearchBar element, float targetBlue)
            => new(callback: v => element.TextColor = element.TextColor.WithBlue(v), start: element.TextColor.Blue, end: targetBlue);
        /// <summary>
        /// The interpolated value is a double, so it is cast to float before WithAlpha is called.
        /// </summary>
        internal static Animation Animation_Alpha_SearchBar(SearchBar element, float targetAlpha)
            => new(callback: v => element.TextColor = element.TextColor.WithAlpha((float)v), start: element.TextColor.Alpha, end: targetAlpha);
    }

    /// <summary>
    /// Extension for TimePicker that follows the same steps as the SearchBar version, with its own
    /// helpers.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    static class ColorAnimationExtensions_TimePicker
    {
        /// <param name="element">The View on which the function operates.</param>
        /// <param name="color">The Target color.</param>
        /// <param name="rate">The UI framework will try to honor this ms delay between screen refreshes.</param>
        /// <param name="length">The length of the animation.</param>
        /// <param name="easing">Specify other Easing functions. If null, will default to Easing.Linear</param>
        /// <param name="token">used to propagate notification that operations should be canceled.</param>
        public static Task<bool> TextColorTo(this TimePicker element, Microsoft.Maui.Graphics.Color color, uint rate = 16u, uint length = 250u, global::Microsoft.Maui.Easing easing = null, CancellationToken token = default)
        {
            // An already-cancelled token stops the call before any validation or change to the
            // element.
            token.ThrowIfCancellationRequested();
            ArgumentNullException.ThrowIfNull(element, nameof(element));
            ArgumentNullException.ThrowIfNull(color, nameof(color));
        
            if (element is not ITextStyle)
            {
                throw new ArgumentException("Element must implement ITextStyle", nameof(element));
            }

            // Replaces a null TextColor with Transparent so the channel helpers have start values
            // to read.
            if (element.TextColor is null)
            {
                element.TextColor = Microsoft.Maui.Graphics.Colors.Transparent;
            }
                
            TaskCompletionSource<bool> animationCompletionSource = new();
        
            try
            {
                // All four children span the whole timeline and take their start values from
                // TextColor as they are built.
                var animationToRun = new Animation
                {
                    { 0.0, 1.0, Animation_Red_TimePicker(element, color.Red) },
                { 0.0, 1.0, Animation_Green_TimePicker(element, color.Green) },
                { 0.0, 1.0, Animation_Blue_TimePicker(element, color.Blue) },
                { 0.0, 1.0, Animation_Alpha_TimePicker(element, color.Alpha) }
                };
        
                // The animation is committed with the element as owner and TextColorTo as its
                // name; rate and length are passed through in milliseconds.
                animationToRun.Commit(
                    owner: element,
                    name: nameof(TextColorTo),
                    rate: rate,
                    length: length,
                    easing: easing,
                    finished: (_, _) => animationCompletionSource.SetResult(true));
            }
            catch(ArgumentException exception)
            {
                Trace.WriteLine($"{exception.GetType().Name} thrown in {typeof(ColorAnimationExtensions_TimePicker).FullName}: {exception.Message}");
                // A false result marks an animation that could not be set up.
                animationCompletionSource.SetResult(false);
            }
                
            return animationCompletionSource.Task.WaitAsync(token);
        }

        /// <summary>
        /// Each helper's callback reads TextColor again on every frame, so channel updates from the
        /// other helpers are kept.
        /// </summary>
        internal static Animation Animation_Red_TimePicker(TimePicker element, float targetRed)
            => new(callback: v => element.TextColor = element.TextColor.WithRed(v), start: element.TextColor.Red, end: targetRed);
        internal static Animation Animation_Green_TimePicker(TimePicker element, float targetGreen)
            => new(callback: v => element.TextColor = element.TextColor.WithGreen(v), start: element.TextColor.Green, end: targetGreen);
        internal static Animation Animation_Blue_TimePicker(TimePicker element, float targetBlue)
            => new(callback: v => element.TextColor = element.TextColor.WithBlue(v), start: element.TextColor.Blue, end: targetBlue);
        internal static Animation Animation_Alpha_TimePicker(TimePicker element, float targetAlpha)
            => new(callback: v => element.TextColor = element.TextColor.WithAlpha((float)v), start: element.TextColor.Alpha, end: targetAlpha);
    } 
}


namespace Microsoft.Maui.Controls.Generated
{
    using System;

    /// <summary>
    /// Helpers that decide whether a binding must write values back to its source.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.BindingSourceGen, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "1.0.0.0")]
    internal static class GeneratedBindingInterceptors
    {
        /// <summary>
        /// True for OneWayToSource or TwoWay. Default counts only when the property's own default
        /// mode is one of those two; for example, Default on a OneWay-default property gives false.
        /// </summary>
        private static bool ShouldUseSetter(BindingMode mode, BindableProperty bindableProperty)
        {
            return mode == BindingMode.OneWayToSource ||
                   mode == BindingMode.TwoWay ||
                   (mode == BindingMode.Default && (bindableProperty.DefaultBindingMode == BindingMode.TwoWay || bindableProperty.DefaultBindingMode == BindingMode.OneWayToSource));
        }

        /// <summary>
        /// With no property to resolve Default against, Default counts as needing a setter, along
        /// with OneWayToSource and TwoWay.
        /// </summary>
        private static bool ShouldUseSetter(BindingMode mode)
        {
            return mode == BindingMode.OneWayToSource ||
                   mode == BindingMode.TwoWay ||
                   mode == BindingMode.Default;
        }
    }
}
