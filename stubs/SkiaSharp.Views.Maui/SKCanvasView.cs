// Stand-in for SkiaSharp.Views.Maui.Controls' SKCanvasView and SKGLView (package SkiaSharp.Views.Maui.Controls, not served here).
// With no renderer, InvalidateSurface paints at once on a raster SKSurface of the view's size (one pixel per unit).
using System;
using Microsoft.Maui.Controls;
using SkiaSharp;

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : View
    {
        /// <summary>
        /// Taille en pixels de la dernière surface peinte.
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// Peint tout de suite sur une surface de la taille de la vue ; rien tant que la vue n'a pas de taille.
        /// </summary>
        public void InvalidateSurface()
        {
            var width = (int)Math.Ceiling(Width);
            var height = (int)Math.Ceiling(Height);
            if (width <= 0 || height <= 0)
            {
                return;
            }

            var info = new SKImageInfo(width, height);
            using var surface = SKSurface.Create(info);
            CanvasSize = new SKSize(width, height);
            OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
        }
    }

    public class SKGLView : View
    {
        public SKSize CanvasSize => new SKSize((float)Math.Max(Width, 0), (float)Math.Max(Height, 0));
    }
}
