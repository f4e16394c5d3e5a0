/*
 * Converts MAUI view coordinates into Skia canvas pixels. Each method divides the pixel size
 * reported by an SKCanvasView or SKGLView by the view's width or height to get a scale ratio. For
 * example, a canvas 1100 pixels wide shown in a view 400 units wide gives a ratio of 2.75, so x =
 * 10 maps to 27.5.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;

namespace LannoTix.Core.Extensions
{
    public static class PointExtensions
    {
        /// <summary>
        /// X and Y are scaled separately, using the width ratio and the height ratio respectively.
        /// </summary>
        public static SKPoint ToSkiaPoint(this Point formsPoint, View canvas)
            {
                // The view must be an SKCanvasView or an SKGLView; otherwise the second cast
                // yields null and reading CanvasSize throws.
                var scalingRatioX = ((canvas as SKCanvasView)?.CanvasSize.Width ?? (canvas as SKGLView).CanvasSize.Width) / (float)canvas.Width;
                var scalingRatioY = ((canvas as SKCanvasView)?.CanvasSize.Height ?? (canvas as SKGLView).CanvasSize.Height) / (float)canvas.Height;
                return new SKPoint(
                    (float)scalingRatioX * (float)(formsPoint.X),
                    (float)scalingRatioY * (float)(formsPoint.Y));
            }

            /// <summary>
            /// Scales by the width ratio only, even when the value is a vertical distance.
            /// </summary>
            public static double ToSkiaCoordinate(this double point, View canvas)
            {
                var scalingRatioX =
                    ((canvas as SKCanvasView)?.CanvasSize.Width ?? (canvas as SKGLView).CanvasSize.Width) /
                    (float)canvas.Width;
                return scalingRatioX * point;

            }

            public static int ToSkiaCoordinate(this int point, View canvas)
            {
                var scalingRatioX =
                    ((canvas as SKCanvasView)?.CanvasSize.Width ?? (canvas as SKGLView).CanvasSize.Width) /
                    (float)canvas.Width;
                // The product is cast to int after multiplying, so a ratio of 2.75 is applied in
                // full.
                return (int)(scalingRatioX * point);

            }

            /// <summary>
            /// Returns the width ratio alone, for example 2.75 in the case above.
            /// </summary>
            public static float ScalingFactor(this View canvas)
            {
                var scalingRatioX =
                    ((canvas as SKCanvasView)?.CanvasSize.Width ?? (canvas as SKGLView).CanvasSize.Width) /
                    (float)canvas.Width;
                return scalingRatioX;

            }
    }
}
