/*
 * Shows one PhoneEditor for each entry of a bound ObservableCollection and keeps those child views
 * in step with the collection. Assigning PhoneNumbers runs the property-changed callback, which
 * calls SetPhones to move the CollectionChanged subscription and rebuild the panel. Added items
 * scale in and removed items scale out. Any other change rebuilds the whole panel. The add button
 * appends a blank PhoneNumber, which reaches the panel through the same handler.
 */
using LannoTix.Core.Models.Db;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.Maui.Controls;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.Views.UserControls;

public partial class PhoneEditorPanel
{
    /// <summary>
    /// The default is null and the binding mode is TwoWay.
    /// </summary>
    public static readonly BindableProperty PhoneNumbersProperty = BindableProperty.Create(
        "PhoneNumbers", typeof(ObservableCollection<PhoneNumber>), typeof(PhoneEditorPanel), null, BindingMode.TwoWay,
        propertyChanged: PhoneNumbersPropertyChanged);

    private ObservableCollection<PhoneNumber> _observablePhoneCollection;

    public PhoneEditorPanel()
    {
        InitializeComponent();

        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            AwesomeButton.WidthRequest = 50;
        }
    }

    private static void PhoneNumbersPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var panel = (PhoneEditorPanel) bindable;
        // The new value must not be null, because SetPhones subscribes to it straight away.
        panel.SetPhones((ObservableCollection<PhoneNumber>) newValue);
    }

    public ObservableCollection<PhoneNumber> PhoneNumbers
    {
        get => (ObservableCollection<PhoneNumber>) GetValue(PhoneNumbersProperty);
        set
        {
            if (Equals(PhoneNumbers, value))
                return;

            SetValue(PhoneNumbersProperty, value);
            OnPropertyChanged(nameof(PhoneNumbers));
        }
    }


    public void SetPhones(ObservableCollection<PhoneNumber> phones)
    {
        if (_observablePhoneCollection != null)
        {
            // Unsubscribing means a replaced collection no longer changes this panel.
            _observablePhoneCollection.CollectionChanged -= PhonesOnCollectionChanged;
        }

        _observablePhoneCollection = phones;
        phones.CollectionChanged += PhonesOnCollectionChanged;
        UpdatePanel();
    }

    /// <summary>
    /// Each editor gets the same collection reference, so its remove button edits the collection
    /// this panel observes.
    /// </summary>
    private void UpdatePanel()
    {
        PhonePanel.Children.Clear();

        foreach (var phone in _observablePhoneCollection)
        {
            var companyEditor = new PhoneEditor();
            companyEditor.SetPhone(phone, _observablePhoneCollection);

            PhonePanel.Add(companyEditor);
        }
    }

    /// <summary>
    /// Each await waits for an animation, so several items added at once appear one after another.
    /// </summary>
    private async void PhonesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (PhoneNumber phone in e.NewItems)
                {
                    // Scale 0 hides the editor until the animation grows it to 1.
                    var phoneEditor = new PhoneEditor {Scale = 0};
                    phoneEditor.SetPhone(phone, _observablePhoneCollection);

                    PhonePanel.Add(phoneEditor);
                    await AnimationHelper.SafeScaleAndVisibilityTo(phoneEditor, 1);
                }

                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (PhoneNumber phone in e.OldItems)
                {
                    // Finds the child whose BindingContext is the removed number by reference.
                    // After removing it, the loop breaks because the child list has just changed.
                    foreach (var panelChild in PhonePanel)
                    {
                        if (panelChild is VisualElement view)
                        {
                            if (view.BindingContext != phone) continue;

                            await AnimationHelper.SafeScaleAndVisibilityTo(view, 0);
                        }

                        PhonePanel.Remove(panelChild);
                        break;
                    }
                }
                break;

            default:
                // This covers Reset, Replace and Move, which are handled by a full rebuild.
                UpdatePanel();
                break;
        }
    }

    private void Button_OnClicked(object sender, EventArgs e)
    {
        // The panel is not changed directly here; the Add case of the collection handler creates
        // the editor.
        PhoneNumbers.Add(new PhoneNumber());
    }
}
