/*
 * Builds the SMS settings form in code: InitializeComponent sets a new SmsParametersViewModel as
 * binding context, then stacks the reminder and SMS text sections, binding each control's value
 * and visibility to view-model properties by name, and fetches styles, converters and colours
 * through the two helpers below.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.ViewModels.Parameters;
using LannoTix.Core.Views.MarkupExtensions;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.Parameters;

public partial class SmsParametersView : ScrollView, IWrappedView
{
    /// <summary>
    /// The attribute promises the compiler that SmsReminderCheckBox is assigned before this
    /// returns, so keep that assignment on every path.
    /// </summary>
    [MemberNotNull(nameof(SmsReminderCheckBox))]
    private void InitializeComponent()
    {
        SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("FormPageBackground"));
        BindingContext = new SmsParametersViewModel();

        var mainLayout = new StackLayout { Margin = new Thickness(10) };

        // Automatic reminders header
        var reminderHeaderGrid = new Grid();
        reminderHeaderGrid.SetBinding(VisualElement.IsVisibleProperty, "CanConfigureSms");
        reminderHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        reminderHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var reminderTitleLabel = new Label { Text = "Rappels SMS automatiques" };
        reminderTitleLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("FormSectionTitle"));
        reminderHeaderGrid.Children.Add(reminderTitleLabel);

        var reminderHelpButton = new AwesomeButtonV6
        {
            TextColor = Theme.Primary,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 40d,
            FontSize = 24d
        };
        Grid.SetColumn(reminderHelpButton, 1);
        reminderHelpButton.SetValue(AwesomeButtonV6.IconProperty, AwesomeCharV6.CircleQuestion);
        reminderHelpButton.Clicked += ReminderHelpButton_OnClicked;
        reminderHeaderGrid.Children.Add(reminderHelpButton);
        mainLayout.Children.Add(reminderHeaderGrid);

        // Automatic reminders section
        var reminderSection = new StackLayout { Spacing = 10d };
        reminderSection.SetBinding(VisualElement.IsVisibleProperty, "CanConfigureSms");
        reminderSection.SetValue(VisualElement.StyleProperty, GetStaticResource("FormSection"));

        var autoReminderCheckBox = new CheckBoxLabel();
        autoReminderCheckBox.SetValue(CheckBoxLabel.TextProperty, "Activer les rappel SMS automatiques depuis ce téléphone");
        autoReminderCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "IsAutoSmsReminderActivated");
        autoReminderCheckBox.Toggled += Switch_OnToggled;
        reminderSection.Children.Add(autoReminderCheckBox);

        var notificationCheckBox = new CheckBoxLabel();
        notificationCheckBox.SetValue(CheckBoxLabel.TextProperty, "Afficher une notification après l'envoi");
        notificationCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "ShowSmsReminderNotification");
        reminderSection.Children.Add(notificationCheckBox);

        var notConfirmedCheckBox = new CheckBoxLabel();
        notConfirmedCheckBox.SetValue(CheckBoxLabel.TextProperty, "Envoyer un rappel y compris aux rendez-vous à confirmer");
        notConfirmedCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "SendSmsForNotConfirmed");
        reminderSection.Children.Add(notConfirmedCheckBox);

        var excludeHomeCheckBox = new CheckBoxLabel();
        excludeHomeCheckBox.SetValue(CheckBoxLabel.TextProperty, "Ne pas envoyer pour les domiciles");
        excludeHomeCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "ExcludeHome");
        excludeHomeCheckBox.Toggled += Switch_OnToggled;
        reminderSection.Children.Add(excludeHomeCheckBox);

        var delayEntry = new FrameEntry();
        delayEntry.SetValue(FrameEntry.PlaceholderProperty, "Délai en seconde entre chaque SMS");
        delayEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Numeric);
        delayEntry.SetBinding(FrameEntry.TextProperty, "DelayBetweenSms");
        reminderSection.Children.Add(delayEntry);

        var triggerPicker = new FramePicker();
        triggerPicker.SetBinding(FramePicker.ItemsProperty, "Trigger");
        triggerPicker.SetValue(FramePicker.PlaceholderProperty, "Période");
        triggerPicker.SetBinding(FramePicker.SelectedItemProperty, "SelectedTrigger");
        reminderSection.Children.Add(triggerPicker);

        // Bulk splitting
        var bulkLayout = new StackLayout();
        bulkLayout.SetBinding(VisualElement.IsVisibleProperty, "IsAutoSmsReminderActivated");

        var splitBulkCheckBox = new CheckBoxLabel();
        splitBulkCheckBox.SetValue(CheckBoxLabel.TextProperty, "Scinder l'envoi automatique des SMS");
        splitBulkCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "SplitSmsBulk");
        bulkLayout.Children.Add(splitBulkCheckBox);

        var bulkLengthGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto))
        };
        bulkLengthGrid.SetBinding(VisualElement.IsVisibleProperty, "SplitSmsBulk");

        var bulkLengthLabel = new Label
        {
            Text = "Nombre de SMS par envoi",
            VerticalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.WordWrap,
            FontSize = 18d
        };
        bulkLengthGrid.Children.Add(bulkLengthLabel);

        var bulkLengthEntry = new Entry
        {
            WidthRequest = 40d,
            Keyboard = Keyboard.Numeric
        };
        Grid.SetColumn(bulkLengthEntry, 1);
        bulkLengthEntry.SetBinding(Entry.TextProperty, "SmsBulkLength");
        bulkLengthGrid.Children.Add(bulkLengthEntry);

        bulkLayout.Children.Add(bulkLengthGrid);
        reminderSection.Children.Add(bulkLayout);

        // SIM selection
        var simLayout = new StackLayout();
        simLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowSimSelection");

        var simLabel = new Label
        {
            Text = "Carte Sim",
            TextColor = Theme.Primary
        };
        simLayout.Children.Add(simLabel);

        var simPicker = new Picker();
        simPicker.SetBinding(Picker.ItemsSourceProperty, "SimList");
        simPicker.ItemDisplayBinding = new Binding("DisplayValue");
        simPicker.SetBinding(Picker.SelectedItemProperty, "SelectedSim");
        simLayout.Children.Add(simPicker);

        reminderSection.Children.Add(simLayout);

        // Shared account practitioners
        var officeReminderCheckBox = new CheckBoxLabel();
        officeReminderCheckBox.SetValue(CheckBoxLabel.TextProperty, "Envoyer les SMS de tous les praticiens partageant leur compte avec le mien");
        officeReminderCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "SendOfficeReminder");
        officeReminderCheckBox.Toggled += Switch_OnToggled;
        reminderSection.Children.Add(officeReminderCheckBox);

        var simMappingHeaderGrid = new Grid();
        simMappingHeaderGrid.SetBinding(VisualElement.IsVisibleProperty, "SendOfficeReminder");
        simMappingHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        simMappingHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        simMappingHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var practitionerHeaderLabel = new Label
        {
            Text = "Praticien",
            FontAttributes = FontAttributes.Bold
        };
        Grid.SetColumn(practitionerHeaderLabel, 0);
        simMappingHeaderGrid.Children.Add(practitionerHeaderLabel);

        var sim1HeaderLabel = new Label
        {
            Text = "SIM 1",
            FontAttributes = FontAttributes.Bold,
            Margin = new Thickness(4)
        };
        Grid.SetColumn(sim1HeaderLabel, 1);
        simMappingHeaderGrid.Children.Add(sim1HeaderLabel);

        var sim2HeaderLabel = new Label
        {
            Text = "SIM 2",
            FontAttributes = FontAttributes.Bold,
            Margin = new Thickness(4)
        };
        Grid.SetColumn(sim2HeaderLabel, 2);
        sim2HeaderLabel.SetBinding(VisualElement.IsVisibleProperty, "HasManySim");
        simMappingHeaderGrid.Children.Add(sim2HeaderLabel);

        reminderSection.Children.Add(simMappingHeaderGrid);

        var simMappingLayout = new StackLayout();
        simMappingLayout.SetBinding(VisualElement.IsVisibleProperty, "SendOfficeReminder");
        simMappingLayout.SetBinding(BindableLayout.ItemsSourceProperty, "SimMapping");
        simMappingLayout.SetValue(BindableLayout.ItemTemplateProperty, new DataTemplate(new SimMappingTemplate().LoadDataTemplate));
        reminderSection.Children.Add(simMappingLayout);

        mainLayout.Children.Add(reminderSection);

        // SMS texts
        var smsTitleLabel = new Label { Text = "SMS" };
        smsTitleLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("FormSectionTitle"));
        mainLayout.Children.Add(smsTitleLabel);

        var smsSection = new StackLayout();
        smsSection.SetValue(VisualElement.StyleProperty, GetStaticResource("FormSection"));

        var morphingLayout = new StackLayout { IsVisible = AppConfigMobile.IsSmsApp };

        var morphingCheckBox = new CheckBoxLabel();
        morphingCheckBox.SetValue(CheckBoxLabel.TextProperty, " Générer un message différent pour chaque patient.");
        morphingCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "UseMorphing");
        morphingLayout.Children.Add(morphingCheckBox);

        var morphingHintLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            TextColor = MaterialColor(MaterialColorEnum.Grey600),
            Text = "Cela permet d'éviter d'être considéré comme SPAM par votre opérateur."
        };
        morphingLayout.Children.Add(morphingHintLabel);

        var morphingTailEntry = new FrameEntry();
        morphingTailEntry.SetBinding(VisualElement.IsVisibleProperty, "UseMorphing");
        morphingTailEntry.SetValue(FrameEntry.PlaceholderProperty, "Signature en fin de SMS");
        morphingTailEntry.SetBinding(FrameEntry.TextProperty, "MorphingTailText");
        morphingLayout.Children.Add(morphingTailEntry);

        smsSection.Children.Add(morphingLayout);

        var customReminderLayout = new StackLayout();
        customReminderLayout.SetBinding(
            VisualElement.IsVisibleProperty,
            new Binding("UseMorphing", converter: (IValueConverter)GetStaticResource("InverseBoolConverter")));

        SmsReminderCheckBox = new CheckBoxLabel();
        SmsReminderCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "IsCustomSmsReminderText");
        customReminderLayout.Children.Add(SmsReminderCheckBox);

        var reminderDateHintLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            TextColor = MaterialColor(MaterialColorEnum.Grey600),
            FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "Pour insérer la date, tapez " },
                    new Span { Text = "%%d", FontAttributes = FontAttributes.Bold },
                    new Span { Text = " et l'application inserera la date du rendez-vous à cet emplacement." }
                }
            }
        };
        reminderDateHintLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCustomSmsReminderText");
        customReminderLayout.Children.Add(reminderDateHintLabel);

        var reminderPractitionerHintLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            TextColor = MaterialColor(MaterialColorEnum.Grey600),
            FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "Pour insérer le nom du praticien, tapez " },
                    new Span { Text = "%%p", FontAttributes = FontAttributes.Bold },
                    new Span { Text = ". " }
                }
            }
        };
        reminderPractitionerHintLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCustomSmsReminderText");
        customReminderLayout.Children.Add(reminderPractitionerHintLabel);

        var reminderOfficeHintLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            TextColor = MaterialColor(MaterialColorEnum.Grey600),
            FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "Pour insérer le nom du cabinet, tapez " },
                    new Span { Text = "%%c", FontAttributes = FontAttributes.Bold },
                    new Span { Text = ". " },
                    new Span { Text = "(uniquement si plusieurs cabinets).", FontAttributes = FontAttributes.Italic }
                }
            }
        };
        reminderOfficeHintLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCustomSmsReminderText");
        customReminderLayout.Children.Add(reminderOfficeHintLabel);

        var reminderTextEditor = new FrameEditor();
        reminderTextEditor.SetBinding(VisualElement.IsVisibleProperty, "IsCustomSmsReminderText");
        reminderTextEditor.SetValue(FrameEditor.PlaceholderProperty, "Texte");
        reminderTextEditor.SetBinding(FrameEditor.TextProperty, "CustomSmsReminderText");
        customReminderLayout.Children.Add(reminderTextEditor);

        var billReminderLayout = new StackLayout { IsVisible = AppConfigMobile.IsSmsApp };

        var billReminderCheckBox = new CheckBoxLabel();
        billReminderCheckBox.SetValue(CheckBoxLabel.TextProperty, "Configurer un message différent pour les rendez-vous avec un rappel de facturation");
        billReminderCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "IsCustomSmsBillReminderProposalText");
        billReminderLayout.Children.Add(billReminderCheckBox);

        var billReminderTextEditor = new FrameEditor();
        billReminderTextEditor.SetBinding(VisualElement.IsVisibleProperty, "IsCustomSmsBillReminderProposalText");
        billReminderTextEditor.SetValue(FrameEditor.PlaceholderProperty, "Texte");
        billReminderTextEditor.SetBinding(FrameEditor.TextProperty, "CustomSmsBillReminderText");
        billReminderLayout.Children.Add(billReminderTextEditor);

        customReminderLayout.Children.Add(billReminderLayout);
        smsSection.Children.Add(customReminderLayout);

        var proposalLayout = new StackLayout { IsVisible = AppConfigMobile.IsNotSmsApp };

        var proposalCheckBox = new CheckBoxLabel();
        proposalCheckBox.SetValue(CheckBoxLabel.TextProperty, "Configurer le texte du sms pour la proposition de rendez-vous");
        proposalCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, "IsCustomSmsProposalText");
        proposalLayout.Children.Add(proposalCheckBox);

        var proposalDateHintLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            TextColor = MaterialColor(MaterialColorEnum.Grey600),
            FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "Pour insérer la date, tapez " },
                    new Span { Text = "%%d", FontAttributes = FontAttributes.Bold },
                    new Span { Text = " et l'application inserera la date du rendez-vous à cet emplacement." }
                }
            }
        };
        proposalDateHintLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCustomSmsProposalText");
        proposalLayout.Children.Add(proposalDateHintLabel);

        var proposalOfficeHintLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            TextColor = MaterialColor(MaterialColorEnum.Grey600),
            FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "Pour insérer le nom du cabinet, tapez " },
                    new Span { Text = "%%c", FontAttributes = FontAttributes.Bold },
                    new Span { Text = ". " },
                    new Span { Text = "(uniquement si plusieurs cabinets).", FontAttributes = FontAttributes.Italic }
                }
            }
        };
        proposalOfficeHintLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCustomSmsProposalText");
        proposalLayout.Children.Add(proposalOfficeHintLabel);

        var proposalTextEditor = new FrameEditor();
        proposalTextEditor.SetBinding(VisualElement.IsVisibleProperty, "IsCustomSmsProposalText");
        proposalTextEditor.SetValue(FrameEditor.PlaceholderProperty, "Texte");
        proposalTextEditor.SetBinding(FrameEditor.TextProperty, "CustomSmsProposalText");
        proposalLayout.Children.Add(proposalTextEditor);

        smsSection.Children.Add(proposalLayout);
        mainLayout.Children.Add(smsSection);

        Content = mainLayout;
    }

    /// <summary>
    /// Looks only in the application dictionary, never in this view's own resources.
    /// </summary>
    private static object GetStaticResource(string key)
    {
        // The key must exist in the application resources: a missing key throws instead of
        // returning null.
        return Application.Current!.Resources[key];
    }

    /// <summary>
    /// Turns a Material colour into a Color once, while the form is built.
    /// </summary>
    private static Color MaterialColor(MaterialColorEnum color)
    {
        IMarkupExtension<Color> extension = new MaterialExtension { Color = color };
        // The extension is called outside XAML with no service provider.
        return extension.ProvideValue(null!);
    }
}
