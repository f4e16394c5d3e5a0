/*
 * Renders a LocalShapeView on Android through a native Shape control. OnElementChanged creates the
 * Shape on first attachment and registers it with SetNativeControl. OnElementPropertyChanged then
 * asks it to redraw when any of four element properties changes. The Shape reads its drawing
 * values from the element it holds in ShapeView.
 */
using Android.Content;
using JetBrains.Annotations;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Controls.Platform;
using LannoTix.Core.Android.Handlers;
using LannoTix.Core.Views.Renderers;
using System.ComponentModel;

namespace LannoTix.Core.Android.Handlers
{
    public class ShapeRenderer : ViewRenderer<LocalShapeView, Shape>
    {
        public ShapeRenderer([NotNull] Context context) : base(context)
        {
        }

        public ShapeRenderer([NotNull] Context context, [NotNull] IPropertyMapper mapper, CommandMapper commandMapper = null) : base(context, mapper, commandMapper)
        {
        }

        private Shape _shape;

        protected override void OnElementChanged(ElementChangedEventArgs<LocalShapeView> e)
        {
            base.OnElementChanged(e);
            // The native Shape is built only on first attachment; a swap to a new element points it
            // at that element and redraws it, and a detach leaves _shape unchanged.
            if (e.OldElement != null || Element == null)
            {
                if (_shape != null && Element != null)
                {
                    _shape.ShapeView = Element;
                    _shape.PostInvalidate();
                }
                return;
            }
            // The screen density is passed in so the Shape can convert element sizes into device
            // pixels.
            _shape = new Shape(Resources.DisplayMetrics.Density, Context) { ShapeView = Element };
            SetNativeControl(_shape);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Other property changes are left to the base renderer and do not trigger a redraw.
            // PostInvalidate schedules the redraw on the UI thread.
            if (e.PropertyName == nameof(LocalShapeView.Color) ||
                e.PropertyName == nameof(LocalShapeView.IndicatorPercentage) ||  
                e.PropertyName == nameof(LocalShapeView.BackgroundColor) ||  
                e.PropertyName == nameof(LocalShapeView.IsVisible))
            {
                _shape.PostInvalidate();
            }
        }
    }
}
