/*
 * Builds the SkiaSharp paints and margins used to draw the agenda, with every size multiplied by
 * one scaling factor. GetTypeface loads a font embedded in the assembly for the icon paint.
 */
using System.Reflection;
using SkiaSharp;

namespace LannoTix.Core.Models.Agenda
{
    public class AgendaPaints
    {
        public float ScalingFactor { get; }
        public float MarginLeft { get; }
        public float MarginRight { get; }
        public float MarginTop { get; }
        public SKPaint Fill { get; }
        public SKPaint Border { get; }
        public SKPaint Text { get; }

        public SKPaint AwesomeText { get; }
        public float TextSize { get; }

        public AgendaPaints(float scalingFactor)
        {
            TextSize = 16 * scalingFactor;
            ScalingFactor = scalingFactor;
            MarginLeft = 5 * scalingFactor;
            MarginRight = 14 * scalingFactor;
            // The top margin leaves room for one line of text plus a gap; at scalingFactor 2 that
            // is 16*2 + 5*2 = 42.
            MarginTop = TextSize + 5 * scalingFactor;

            Fill = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                StrokeWidth = scalingFactor
            };

            Border = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = scalingFactor
            };

            Text = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                TextSize = TextSize
            };

            // The icon text is smaller than normal text (12 against 16 before scaling), and its
            // typeface is null when the font resource can't be found.
            AwesomeText = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                TextSize = 12 * scalingFactor,
                Typeface = GetTypeface("fa-regular-400-Copy.ttf"),
                IsLinearText = true
            };
        }

        public static SKTypeface GetTypeface(string fullFontName)
        {
            // The resource name is a fixed namespace prefix plus the file name, so a moved or
            // renamed font file makes this return null.
            var fontStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LannoTix.Core.Resources.Fonts."+fullFontName);
            if (fontStream == null)
                return null;

            return SKTypeface.FromStream(fontStream);
        }
    }
}
