/*
 * A XAML markup extension that turns a MaterialColorEnum into a Color by passing the string from
 * MaterialHelper.EnumToString to Color.FromArgb; ContentProperty lets the enum be given as its
 * sole argument.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.Views.MarkupExtensions;

[ContentProperty("Color")]
public class MaterialExtension : IMarkupExtension<Color>
{
    public MaterialColorEnum Color { get; set; }

    public Color ProvideValue(IServiceProvider serviceProvider)
    {
        return Microsoft.Maui.Graphics.Color.FromArgb(MaterialHelper.EnumToString(Color));
    }

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
    {
        return ProvideValue(serviceProvider);
    }
}
