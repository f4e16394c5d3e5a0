/*
 * Shows a physician note's message in a Grid, cut to the result of Insight(400) with a "Voir la
 * suite"/"Réduire" toggle when the out flag is set. The view tracks its bound note and re-renders
 * on IsExpanded or Message changes. Tapping the toggle flips IsExpanded, raises ToggleClicked,
 * then animates.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models;
using LannoTix.Core.ViewModels.Ui;
using Mobile.Core.Extensions;
using Mobile.Core.Views.AwesomeV6;
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using static LannoTix.Core.Models.Constantes;

namespace LannoTix.Core.Views.UserControls;

public partial class PhysicianNoteView : Grid
{
    #region delegates
    public event EventHandler<IPhysicianNote> ToggleClicked;
    #endregion
    private IPhysicianNote _vm;
    public PhysicianNoteView()
    {
        InitializeComponent();
    }
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // A context that is not an IPhysicianNote, null included, leaves the text and the current
        // subscription untouched.
        if (BindingContext is IPhysicianNote vm)
        {
            SetText(vm);
            // Detach from the previous note first so its changes stop re-rendering this view.
            if (_vm != null)
                _vm.PropertyChanged -= ViewModelOnPropertyChanged;
            _vm = vm;
            _vm.PropertyChanged += ViewModelOnPropertyChanged;
        }
    }
    private void SetText(IPhysicianNote vm)
    {
        var insight = vm.Message.Insight(400,out bool tape);
        if (tape)
        {
            TogglePanel.IsVisible = true;
            if (vm.IsExpanded)
            {
                ToggleText.Text = "Réduire";
                ToggleIcon.Icon = AwesomeCharV6.AngleUp;
                MessageLabel.Text = vm.Message;
            }
            else
            {
                ToggleText.Text = "Voir la suite";
                ToggleIcon.Icon = AwesomeCharV6.AngleDown;
                MessageLabel.Text = insight;
            }
        }
        else
        {
            TogglePanel.IsVisible=false;
            MessageLabel.Text = vm.Message;
        }
    }
    private async void ToggleText_OnTapped(object sender, EventArgs e)
    {
        // SetText is not called here, so the label only updates if the note raises PropertyChanged
        // for IsExpanded.
        _vm.IsExpanded = !_vm.IsExpanded;
        ToggleClicked?.Invoke(sender, _vm);
        await AnimationHelper.TapButtonAnimation(sender);
    }
    private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Changes to any other property are ignored.
        if(e.PropertyName == nameof(IPhysicianNote.IsExpanded) || e.PropertyName == nameof(IPhysicianNote.Message))
            SetText(_vm);
    }
}
