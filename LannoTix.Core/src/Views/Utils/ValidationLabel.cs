/*
 * Red label whose visibility is bound through InverseBoolConverter to a property of a T binding
 * context, chosen by expression.
 */
using System.Linq.Expressions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Converters;
using LannoTix.Core.Extensions;

namespace LannoTix.Core.Views.Utils;

public class ValidationLabel<T> : Label
{
    /// <summary>
    /// The message text is fixed here.
    /// </summary>
    public ValidationLabel(string text, Expression<Func<T, object>> isVisible)
    {
        Text = text;
        TextColor = Colors.Red;

        var isVisibleBinding = new Binding(isVisible.GetString())
        {
            Converter = new InverseBoolConverter()
        };

        SetBinding(IsVisibleProperty, isVisibleBinding);
    }

    /// <summary>
    /// The message is bound too, so the text follows the view model property.
    /// </summary>
    public ValidationLabel(Expression<Func<T, object>> text, Expression<Func<T, object>> isVisible)
    {
        TextColor = Colors.Red;

        this.SetBinding(TextProperty, text.GetString());

        var isVisibleBinding = new Binding(isVisible.GetString())
        {
            Converter = new InverseBoolConverter()
        };

        SetBinding(IsVisibleProperty, isVisibleBinding);
    }
}
