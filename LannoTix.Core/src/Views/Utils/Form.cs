/*
 * Frame wrapping a two-column grid of labelled input rows. Labels go right-aligned into the Auto
 * column 0 and inputs into the Star column 1, both at the row index given by top. Entries bind
 * their Text to a property chosen by an expression, while pickers report choices through a
 * callback. LabelColor and EntryColor are read when each control is created, so changing them
 * later affects only controls added afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Extensions;
using LannoTix.Core.Views.Renderers;

namespace LannoTix.Core.Views.Utils;

public class Form : Frame
{
    private readonly Grid _grid;
    private Color _labelColor;
    private Color _entryColor;

    public Form(int nbOfRow)
    {
        LabelColor = Color.FromArgb(@"063a4a");
        EntryColor = Color.FromArgb(@"#3c3c3c");

        _grid = new Grid();
        _grid.AddColumn(0, GridUnitType.Auto);
        _grid.AddColumn(1, GridUnitType.Star);
        // All rows are created up front from nbOfRow.
        _grid.AddRows(nbOfRow);

        BackgroundColor = Colors.White;

        Content = _grid;
        HasShadow = false;
    }

    public Color LabelColor
    {
        get => _labelColor;
        set
        {
            if (Equals(_labelColor, value))
            {
                return;
            }

            _labelColor = value;
            OnPropertyChanged();
        }
    }

    public Color EntryColor
    {
        get => _entryColor;
        set
        {
            if (Equals(_entryColor, value))
            {
                return;
            }

            _entryColor = value;
            OnPropertyChanged();
        }
    }

    public void AddPasswordEntry<T>(int top, Expression<Func<T, object>> sourceProperty)
    {
        Entry entry;
        // Android uses a plain Entry with a fixed text colour. Other platforms use CustomEntry
        // with borders hidden and autocorrect off. EntryColor is not applied in either case.
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            entry = new Entry
            {
                IsPassword = true,
                TextColor = Color.FromArgb(@"063a4a")
            };
        }
        else
        {
            entry = new CustomEntry
            {
                HideBorders = true,
                DisableAutoCorrect = true,
                IsPassword = true,
            };
        }

        // GetString converts the lambda into the binding path, which resolves against the form's
        // binding context.
        entry.SetBinding(Entry.TextProperty, sourceProperty.GetString());
        _grid.Add(entry, 1, top);
    }

    public void AddEntry<T>(int top, Expression<Func<T, object>> sourceProperty, string placeholder, Keyboard keyboard = null)
    {
        var entry = new CustomEntry
        {
            Placeholder = placeholder,
            TextColor = EntryColor,
            HideBorders = true,
            DisableAutoCorrect = true
        };

        // A null keyboard leaves the entry's default keyboard in place.
        if (keyboard != null)
        {
            entry.Keyboard = keyboard;
        }

        entry.SetBinding(Entry.TextProperty, sourceProperty.GetString());
        _grid.Add(entry, 1, top);
    }

    public void AddLabel(int top, string text)
    {
        var label = new Label
        {
            Text = text,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = LabelColor
        };
        _grid.Add(label, 0, top);
    }

    public void AddLine<T>(int top, string label, Expression<Func<T, object>> source, Keyboard keyboard = null)
    {
        // Delegates with an empty placeholder.
        AddLine(top, label, source, string.Empty, keyboard);
    }

    public void AddLine<T>(int top, string label, Expression<Func<T, object>> source, string placeholder, Keyboard keyboard = null)
    {
        AddLabel(top, label);
        AddEntry(top, source, placeholder, keyboard);
    }

    public void AddPickerLine<T>(int top, string label, Action<T> source, Dictionary<T, string> values, T defaultValue)
    {
        AddLabel(top, label);

        var picker = new Picker
        {
            Title = label,
            VerticalOptions = LayoutOptions.Center,
            TextColor = EntryColor
        };

        // Items follow the dictionary's enumeration order, and index tracks each item's position.
        // Example: values {A: "Un", B: "Deux"} with defaultValue B gives the items Un, Deux and
        // SelectedIndex 1. If no key equals defaultValue, nothing is selected.
        var index = 0;
        foreach (var keyValue in values)
        {
            picker.Items.Add(keyValue.Value);
            if (keyValue.Key.Equals(defaultValue)) picker.SelectedIndex = index;
            index++;
        }


        _grid.Add(picker, 1, top);

        // The handler is attached after the default is set, so the initial selection does not call
        // source.
        picker.SelectedIndexChanged += (_, _) =>
        {
            // An index of -1 means nothing is selected, so source is not called.
            if (picker.SelectedIndex == -1) return;
            var name = picker.Items[picker.SelectedIndex];
            // Maps the shown text back to its key; if several entries share the same text, the
            // first match wins.
            var selectedValue = values.First(x => x.Value == name);

            source(selectedValue.Key);
        };
    }
}
