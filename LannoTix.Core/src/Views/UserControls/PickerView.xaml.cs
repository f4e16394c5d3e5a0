/*
 * Shows a popup page for picking an option: a selection raises Selected, notifies an
 * IPickerViewModel binding context, then closes the modal.
 */
using System;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.ViewModels;

namespace LannoTix.Core.Views.UserControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PickerView : PopupPage
{
    public event EventHandler Selected;

    public PickerView()
    {
        InitializeComponent();
    }

    public PickerView(object vm) : this()
    {
        BindingContext = vm;
    }

    /// <summary>
    /// Text and isSelected are ignored, so any selection change closes the picker.
    /// </summary>
    private async void RadioButtonBase_OnSelectionChanged(string text, bool isSelected)
    {
        Selected?.Invoke(this, EventArgs.Empty);

        if (BindingContext is IPickerViewModel bc)
            bc.RaiseSelected();

        await Navigation.PopModalAsync();
    }
}
