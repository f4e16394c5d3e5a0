/*
 * Shows a list of PickerItem entries as radio-style CheckBoxLabel rows inside ContentPanel, with
 * an optional icon beside the frame text. OnPropertyChanged is the hub. Setting Items rebuilds the
 * rows and subscribes each one to CheckBoxOnToggled. A toggle writes that row's Key back to
 * SelectedItem, and a new SelectedItem re-marks the rows through SelectCheckBox. The _checkboxes
 * list keeps the current rows so a selection can be re-applied without rebuilding them, and keys
 * are matched by their string form throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Mobile.Core.Models;
using Mobile.Core.Views;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls;

public partial class FrameRadioButtons : Grid
{
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
        nameof (Placeholder),
        typeof (string),
        typeof (FrameRadioButtons),
        null,
        BindingMode.OneWay,
        null,
        null,
        null,
        null);
    public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(
        nameof (PlaceholderIcon),
        typeof (AwesomeCharV6),
        typeof (FrameRadioButtons),
        AwesomeCharV6.None,
        BindingMode.OneWay,
        null,
        null,
        null,
        null);
    public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
        nameof (Items),
        typeof (List<PickerItem>),
        typeof (FrameRadioButtons),
        null,
        BindingMode.OneWay,
        null,
        null,
        null,
        null);
    /// <summary>
    /// Two-way by default, so a row the user toggles flows back to the bound source.
    /// </summary>
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
        propertyName: nameof (SelectedItem),
        returnType: typeof (object),
        declaringType: typeof (FrameRadioButtons),
        defaultValue: null,
        defaultBindingMode: BindingMode.TwoWay);
    /// <summary>
    /// Rows created for the current Items; null when Items is null or empty, in which case
    /// SelectCheckBox does nothing.
    /// </summary>
    private List<CheckBoxLabel> _checkboxes;

    public FrameRadioButtons()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Reached both from the setters below and from bindings, since BindableObject.SetValue raises
    /// OnPropertyChanged for the changed property.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        switch (propertyName)
        {
            case "PlaceholderIcon":
                // Without an icon the text takes 10 units on both sides; with one, the icon gets
                // 10 on its left and the text 5 left and 10 right, so the two sit close together.
                if (this.PlaceholderIcon == AwesomeCharV6.None)
                {
                    this.FrameIcon.IsVisible = false;
                    this.FrameText.Padding = new Thickness(10.0, 0.0);
                    break;
                }
                this.FrameIcon.IsVisible = true;
                this.FrameIcon.Icon = this.PlaceholderIcon;
                this.FrameIcon.Padding = new Thickness(10.0, 0.0, 0.0, 0.0);
                this.FrameText.Padding = new Thickness(5.0, 0.0, 10.0, 0.0);
                break;
            case "SelectedItem":
                this.SelectCheckBox(this.SelectedItem?.ToString());
                break;
            case "Items":
                this.ContentPanel.Clear();
                List<PickerItem> items = this.Items;
                if (items == null || !items.Any<PickerItem>())
                {
                    // Handlers are detached from the old rows, then the whole control is hidden;
                    // this path returns before base.OnPropertyChanged, so no PropertyChanged event
                    // is raised for it.
                    this._checkboxes?.ForEach(x => x.Toggled -= this.CheckBoxOnToggled);
                    this._checkboxes = null;
                    this.IsVisible = false;
                    return;
                }
                this.IsVisible = true;
                this._checkboxes = new List<CheckBoxLabel>();
                foreach (PickerItem pickerItem in this.Items)
                {
                    // Initial state comes from SelectedItem by string comparison, so a Key of 3
                    // matches a SelectedItem of "3". Text is prefixed with one space.
                    CheckBoxLabel checkBoxLabel = new CheckBoxLabel()
                    {
                        Text = $" {pickerItem.DisplayValue}",
                        IsRadio = true,
                        IsToggled = this.SelectedItem?.ToString() == pickerItem.Key?.ToString(),
                        Key = pickerItem.Key
                    };
                    checkBoxLabel.Toggled += this.CheckBoxOnToggled;
                    this._checkboxes.Add(checkBoxLabel);
                    this.ContentPanel.Add(checkBoxLabel);
                }
                break;
        }
        base.OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Any Toggled event from a row makes that row's Key the selection. The rows are re-marked
    /// first, then SelectedItem is set, which through its setter re-marks them again and updates
    /// the two-way binding.
    /// </summary>
    private void CheckBoxOnToggled(object sender, ToggledEventArgs e)
    {
        if (!(sender is CheckBoxLabel checkBox))
    return;
        this.SelectCheckBox(checkBox.Key);
        this.SelectedItem = checkBox.Key;
    }

    /// <summary>
    /// Marks only rows whose Key string equals the given value's string and clears the rest; with a
    /// null value, rows with a null Key are the ones marked.
    /// </summary>
    private void SelectCheckBox(object text)
    {
        if (this._checkboxes == null || !this._checkboxes.Any<CheckBoxLabel>())
    return;
        this._checkboxes.ForEach(x => x.IsToggled = x.Key?.ToString() == text?.ToString());
    }

    public List<PickerItem> Items
    {
        get => this.GetValue(FrameRadioButtons.ItemsProperty) as List<PickerItem>;
        set
        {
            // List<T> compares by reference, so assigning the same list after changing its
            // contents does not rebuild the rows.
            if (Equals(this.Items, value))
        return;
            this.SetValue(FrameRadioButtons.ItemsProperty, value);
            this.OnPropertyChanged(nameof (Items));
        }
    }

    public object SelectedItem
    {
        get => this.GetValue(FrameRadioButtons.SelectedItemProperty);
        set
        {
            if (Equals(this.SelectedItem, value))
        return;
            this.SetValue(FrameRadioButtons.SelectedItemProperty, value);
            this.OnPropertyChanged(nameof (SelectedItem));
        }
    }

    public string Placeholder
    {
        // Interpolation turns a null value into empty text, so this getter never returns null.
        get => $"{this.GetValue(FrameRadioButtons.PlaceholderProperty)}";
        set
        {
            if (string.Equals(this.Placeholder, value, StringComparison.Ordinal))
        return;
            this.SetValue(FrameRadioButtons.PlaceholderProperty, value);
            this.OnPropertyChanged(nameof (Placeholder));
        }
    }

    public AwesomeCharV6 PlaceholderIcon
    {
        // Falls back to None when the stored value is not an AwesomeCharV6.
        get => this.GetValue(FrameRadioButtons.PlaceholderIconProperty) as AwesomeCharV6? ?? AwesomeCharV6.None;
        set
        {
            if (this.PlaceholderIcon == value)
        return;
            this.SetValue(FrameRadioButtons.PlaceholderIconProperty, value);
            this.OnPropertyChanged(nameof (PlaceholderIcon));
        }
    }
}
