/*
 * Reformats an Entry's text with the FormatNir extension as it changes: attaching subscribes to
 * TextChanged, detaching unsubscribes, and each change writes back the formatted, trimmed value.
 */
using LannoTix.Core.Extensions;
using System.Runtime.CompilerServices;

namespace LannoTix.Core.Views.Behaviors;

public class NirBehavior : Behavior<Entry>
{
    protected override void OnAttachedTo(Entry bindable)
    {
        base.OnAttachedTo(bindable);
        bindable.TextChanged += HandleTextChanged;
    }

    protected override void OnDetachingFrom(Entry bindable)
    {
        base.OnDetachingFrom(bindable);
        bindable.TextChanged -= HandleTextChanged;
    }

    void HandleTextChanged(object sender, TextChangedEventArgs e) => SetCustomText(sender as Entry);

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
    }

    void SetCustomText(Entry entry)
    {
        var text = string.IsNullOrEmpty(entry.Text)
            ? string.Empty
            : entry.Text.FormatNir().Trim();

        // Writing only on a difference matters because setting Text raises TextChanged again and
        // re-enters this method.
        if (text != entry.Text)
            entry.Text = text;
    }
}
