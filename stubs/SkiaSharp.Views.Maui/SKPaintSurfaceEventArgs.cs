// Stand-in for SkiaSharp.Views.Maui's SKPaintSurfaceEventArgs and colour extension (package SkiaSharp.Views.Maui.Core, not served here).
using System;
using SkiaSharp;

namespace SkiaSharp.Views.Maui
{
    /// <summary>
    /// Unlike SkiaSharp's class, this one has no RawInfo property.
    /// </summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Microsoft.Maui.Graphics.Color color) =>
            new SKColor((byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255), (byte)(color.Alpha * 255));
    }
}
