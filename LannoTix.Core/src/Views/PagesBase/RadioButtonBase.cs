/*
 * A grid that acts as one choice in a radio group. A tap selects it and writes its Key into
 * SelectedKey. Buttons sharing a two-way-bound SelectedKey then recompute their own selection by
 * comparing it with their Key. Property changes go through OnPropertyChanged to SetIsSelected or
 * to the SetRadioButton and SetText hooks, which are empty here and can be overridden to draw
 * state and text.
 */
using System;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.PagesBase;

public class RadioButtonBase : Microsoft.Maui.Controls.Grid
{
    /// <summary>
    /// IsSelected and SelectedKey default to two-way binding, so their changes flow back to a bound
    /// source; Key and Text are one-way.
    /// </summary>
    public static readonly BindableProperty IsSelectedProperty =
        BindableProperty.Create("IsSelected",
                                typeof(bool),
                                typeof(RadioButtonBase),
                                false,
                                BindingMode.TwoWay);

    public static readonly BindableProperty SelectedKeyProperty =
        BindableProperty.Create("SelectedKey",
                                typeof(object),
                                typeof(RadioButtonBase),
                                null,
                                BindingMode.TwoWay);

    public static readonly BindableProperty KeyProperty =
        BindableProperty.Create("Key",
                                typeof(object),
                                typeof(RadioButtonBase),
                                null,
                                BindingMode.OneWay);

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create("Text",
                                typeof(string),
                                typeof(RadioButtonBase),
                                null,
                                BindingMode.OneWay);

    public RadioButtonBase()
    {
        var tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += TapGestureRecognizer_OnTapped;
        GestureRecognizers.Add(tapGestureRecognizer);
    }

    private void TapGestureRecognizer_OnTapped(object sender,
                                               EventArgs e)
    {
        // An already selected button ignores taps, so a tap never deselects it, and past this
        // check the toggle always yields true.
        if (IsSelected)
        {
            return;
        }

        IsSelected = !IsSelected;
        // SelectedKey is written after IsSelected, so buttons bound to the same SelectedKey see
        // the new key and deselect themselves through SetIsSelected.
        SelectedKey = Key;

        // Handlers receive the button's Text and its selection state after the change.
        SelectionChanged?.Invoke(Text, IsSelected);
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        // Key and SelectedKey both feed SetIsSelected, so setting either one, in any order,
        // re-evaluates the selection.
        switch (propertyName)
        {
            case nameof(IsSelected):
                SetRadioButton(IsSelected);
                break;
            case nameof(Key):
            case nameof(SelectedKey):
                SetIsSelected();
                break;
            case nameof(Text):
                SetText(Text);
                break;
        }

        base.OnPropertyChanged(propertyName);
    }

    public delegate void SelectionChangedHandler(string text,
                                                 bool isSelected);

    public event SelectionChangedHandler SelectionChanged;

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set
        {
            // Each setter returns early on an unchanged value, so SetIsSelected assigning the
            // current state does not re-enter OnPropertyChanged.
            if (IsSelected == value)
            {
                return;
            }

            SetValue(IsSelectedProperty, value);

            OnPropertyChanged(nameof(IsSelected));
        }
    }

    public object SelectedKey
    {
        get => GetValue(SelectedKeyProperty);
        set
        {
            if (Equals(SelectedKey, value))
            {
                return;
            }

            SetValue(SelectedKeyProperty, value);

            OnPropertyChanged(nameof(SelectedKey));
        }
    }

    public object Key
    {
        get => GetValue(KeyProperty);
        set
        {
            if (Equals(Key, value))
            {
                return;
            }

            SetValue(KeyProperty, value);

            OnPropertyChanged(nameof(Key));
        }
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            if (string.Equals(Text, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(TextProperty, value);

            OnPropertyChanged(nameof(Text));
        }
    }

    private void SetIsSelected()
    {
        // A null on either side never matches, so such a button is unselected.
        if (Key == null || SelectedKey == null)
        {
            IsSelected = false;
        }
        else if (Key.GetType() == SelectedKey.GetType())
        {
            IsSelected = Key.Equals(SelectedKey);
        }
        else
        {
            IsSelected = Key == SelectedKey;
        }
    }

    protected virtual void SetText(string text)
    {
    }

    protected virtual void SetRadioButton(bool isSelected)
    {
    }
}
