/*
 * Provides MAUI extension methods that run scale, fade, rotation and color animations on visual
 * elements. Most of them wrap an awaited ScaleTo or FadeTo in try/catch, and on any exception they
 * snap the element straight to the end state, so callers get a settled element instead of an
 * error. Shake and ColorTo have no such guard. ColorTo builds an interpolation function and hands
 * it to Transform, which turns the Animate callback into a Task through a TaskCompletionSource.
 * CancelAnimation aborts by the same "ColorTo" name.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.Helpers
{
    public static class AnimationHelper
    {
        public async static Task TapButtonAnimation(this object sender)
        {
            // The cast sits outside the try, so a sender that is not a VisualElement throws to the
            // caller instead of being caught.
            VisualElement button = (VisualElement)sender;
            try
            {
                await button.ScaleTo(0.8, 100);
                await button.ScaleTo(1, 100);
            }
            catch (Exception)
            {
                //Safety
                button.Scale = 1;
            }
        }
        /// <summary>
        /// Used when a button is focus (keyboard navigation's (d-pad)).
        /// </summary>
        public async static Task FocusAnimation(object sender)
        {
            VisualElement button = (VisualElement)sender;
            try
            {
                // Grows to 1.4 and back, 300 ms each way, 600 ms in all.
                await button.ScaleTo(1.4, 300);
                await button.ScaleTo(1, 300);
            }
            catch (Exception)
            {
                //Safety
                button.Scale = 1;
            }
        }

        /// <summary>
        /// Every view is set to scale 0 first. Each view's ScaleTo is then started without being
        /// awaited, with a wait of two thirds of animationSpeed before the next, so the growths
        /// overlap. With the default 250, each view grows for 250 ms and starts 166 ms (integer
        /// division) after the previous one.
        /// </summary>
        public static async Task DominoIn(this IEnumerable<View> viewsToAnimate, int animationSpeed = 250, Easing easing = null)
        {
            if (viewsToAnimate == null)
                return;

            try
            {
                easing = easing ?? Easing.SinIn;
                // The sequence is enumerated again here, in the loop and in the catch, so a lazily
                // built sequence is re-run each time.
                ScaleDown(viewsToAnimate);

                var transitionDelay = 2 * animationSpeed / 3;

                foreach (var childView in viewsToAnimate)
                {
                    // The returned task is discarded, so the catch below only sees exceptions
                    // raised while starting an animation or from the delay.
                    _ = childView.ScaleTo(1, (uint)animationSpeed, easing);
                    await Task.Delay(transitionDelay);
                }
            }
            catch (Exception)
            {
                // Resets every view to full size so none is left invisible at scale 0.
                foreach (var viewToAnimate in viewsToAnimate)
                    viewToAnimate.Scale = 1;
            }
        }
        public static void ScaleDown(IEnumerable<View> viewsToAnimate)
        {
            if (viewsToAnimate == null)
                return;
            foreach (var child in viewsToAnimate)
            {
                child.Scale = 0;
            }
        }
        /// <summary>
        /// Any positive value shows the element at scale 1, and zero or negative hides it; 2
        /// animates to 1, not 2. Only the catch uses the raw int as Scale.
        /// </summary>
        public async static Task SafeScaleAndVisibilityTo(this VisualElement viewElement, int scale)
        {
            try
            {
                await viewElement.SafeScaleAndVisibilityTo(scale > 0);
            }
            catch (Exception)
            {
                viewElement.Scale = scale;
            }
        }
        public async static Task SafeScaleAndVisibilityTo(this VisualElement viewElement, bool scale)
        {
            if (viewElement == null)
                return;
            try
            {
                // The element is shown before growing and hidden only after shrinking, so both
                // motions can be seen; the catch sets Scale but leaves IsVisible as it was.
                if (scale)
                    viewElement.IsVisible = true;
                await viewElement.ScaleTo(scale ? 1 : 0, 250);

                if (!scale)
                    viewElement.IsVisible = false;
            }
            catch (Exception)
            {
                viewElement.Scale = scale ? 1 : 0;
            }
        }
        public async static Task SafeScaleTo(this VisualElement viewElement, double scale, uint length = 250)
        {
            if (viewElement == null)
                return;
            try
            {
                await viewElement.ScaleTo(scale, length);
            }
            catch (Exception)
            {
                viewElement.Scale = scale;
            }
        }
        public async static Task SafeFadeTo(this VisualElement visualElement, double opacity, bool handleVisibility = false, uint duration = 500)
        {
            if (visualElement == null)
                return;
            try
            {
                // With handleVisibility, a hidden element is made visible before fading,
                // and the lines after the fade then keep it visible only if opacity is above zero.
                if (handleVisibility && !visualElement.IsVisible)
                    visualElement.IsVisible = true;
                await visualElement.FadeTo(opacity, duration);
                if (handleVisibility)
                    visualElement.IsVisible = opacity > 0;
            }
            catch (Exception)
            {
                // This fallback sets visibility from opacity even when handleVisibility is false,
                // and leaves Opacity unchanged.
                visualElement.IsVisible = opacity > 0;
            }
        }
        public async static Task Shake(this VisualElement elem, int amplitude = 20, uint totalLength = 250)
        {
            // Uint division: the default 250 gives 35 ms per step, 245 ms over seven steps. The
            // angles halve twice, so the defaults are ±20, ±10, ±5, then 0; RotateTo sets an
            // absolute rotation, so the element ends at 0.
            var stepLenth = totalLength / 7;

            await elem.RotateTo(-amplitude, stepLenth);
            await elem.RotateTo(amplitude, stepLenth);
            await elem.RotateTo(-amplitude / 2, stepLenth);
            await elem.RotateTo(amplitude / 2, stepLenth);
            await elem.RotateTo(-amplitude / 4, stepLenth);
            await elem.RotateTo(amplitude / 4, stepLenth);
            await elem.RotateTo(0, stepLenth);
        }
        public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null)
        {
            // t runs from 0 to 1 and each channel is interpolated linearly; red from 0 to 1 at t =
            // 0.5 gives 0.5. The color reaches only the callback and is never assigned to the
            // element here.
            Func<double, Color> transform = (t) =>
              Color.FromRgba(fromColor.Red + t * (toColor.Red - fromColor.Red),
                             fromColor.Green + t * (toColor.Green - fromColor.Green),
                             fromColor.Blue + t * (toColor.Blue - fromColor.Blue),
                             fromColor.Alpha + t * (toColor.Alpha - fromColor.Alpha));
            return Transform(self, "ColorTo", transform, callback, length, easing);
        }
        public static void CancelAnimation(this VisualElement self)
        {
            // Aborts only the animation named "ColorTo"; scale, fade and rotation animations keep
            // running.
            self.AbortAnimation("ColorTo");
        }
        public static Task<bool> Transform<T>(VisualElement element, string name, Func<double, T> transform, Action<T> callback, uint length, Easing? easing = null)
        {
            if (easing == null)
                easing = Easing.Linear;

            // The finished callback's second argument, true when cancelled, becomes the task
            // result, so ColorTo resolves to true after CancelAnimation.
            var taskCompletionSource = new TaskCompletionSource<bool>();

            //16 is the delay before the animation updates length/16 times 
            element.Animate<T>(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));

            return taskCompletionSource.Task;
        }

    }
}
