/*
 * Builds the patient details page in code. It has a header with the bound patient name and action
 * buttons, document and note counters, then care, contact, personal-information and online-account
 * sections, all bound to the page's binding context. Small static factories build the repeated
 * labels and buttons and wire them to the page's handlers. The root grid stacks a two-row
 * background, the scrolling content and a busy overlay bound to WorkInProgress.
 */
using System.Timers;
using Microsoft.Maui.Layouts;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Utils;
using Timer = System.Timers.Timer;

namespace LannoTix.Core.Views.Xaml.PatientViews;

public partial class PatientDetailsView : ContentPage
{
    /// <summary>
    /// Set only by InitializeComponent, so these stay null until it has run.
    /// </summary>
    private AwesomeButtonV6 SummaryButton;
    private AwesomeButtonV6 EmailButton;
    private AwesomeButtonV6 AddressButton;
    private StackLayout PatientAccountPanel;

    /// <summary>
    /// Every style, color and converter key is resolved from application resources at build time.
    /// </summary>
    private static object Resource(string key) => Application.Current.Resources[key];

    private static Label TitleLabel(string text) => new Label { Text = text, Style = (Style)Resource("Title") };

    private static Label ValueLabel(string path, string converterKey = null)
    {
        var label = new Label { TextColor = Theme.SecondaryText };
        // A converter is looked up only when a key is given; otherwise the binding shows the raw
        // value.
        var converter = converterKey == null ? null : (IValueConverter)Resource(converterKey);
        label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
        return label;
    }

    private static LabelNullable NullableLabel(string path, string textWhenNull, string stringFormat = null)
    {
        var label = new LabelNullable { TextWhenNull = textWhenNull, TextColor = Theme.SecondaryText };
        label.SetBinding(LabelNullable.TextNullableProperty, new Binding(path, stringFormat: stringFormat));
        return label;
    }

    private static SmallActionButton ActionButton(AwesomeCharV6 icon, string text, int? offset, EventHandler clicked)
    {
        var button = new SmallActionButton { Icon = icon, Text = text, Radius = 40, WidthRequest = 80 };
        button.SetValue(SmallActionButton.CircleColorProperty, Theme.Primary);
        // When no offset is given, the control keeps its own default; the photo buttons pass -3.
        if (offset.HasValue)
        {
            button.Offset = offset.Value;
        }
        button.Clicked += clicked;
        return button;
    }

    private static ButtonIcon CounterButton(AwesomeCharV6 icon, string path, string stringFormat, EventHandler tapped)
    {
        var button = new ButtonIcon { Margin = new Thickness(2) };
        button.SetValue(ButtonIcon.IconProperty, icon);
        button.SetValue(ButtonIcon.IconSizeProperty, 20d);
        button.SetValue(ButtonIcon.AwesomeStyleProperty, AwesomeStyleV6.Regular);
        // The format puts the bound count in the title, so a NoteCount of 3 shows "Notes (3)".
        button.SetBinding(ButtonIcon.TitleProperty, new Binding(path, stringFormat: stringFormat));
        button.Tapped += tapped;
        return button;
    }

    private void InitializeComponent()
    {
        Title = "Détails";
        ControlTemplate = (ControlTemplate)Resource("TemplateBase");

        var background = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star) }
        };
        var backgroundBox = new BoxView { Color = (Color)Resource("FormPageBackground") };
        Grid.SetRow(backgroundBox, 1);
        background.Children.Add(backgroundBox);

        // Header with the patient name and the quick actions
        var header = new StackLayout { Style = (Style)Resource("FormSection") };
        var patientName = new Label { Style = (Style)Resource("PageTitle") };
        patientName.SetBinding(Label.TextProperty, new Binding("PatientName"));
        header.Children.Add(patientName);

        var actions = new FlexLayout
        {
            JustifyContent = FlexJustify.Center,
            AlignItems = FlexAlignItems.End,
            Wrap = FlexWrap.Wrap
        };
        actions.Children.Add(ActionButton(AwesomeCharV6.Pen, "Modifier", null, Modify_OnClicked));
        actions.Children.Add(ActionButton(AwesomeCharV6.CalendarPlus, "Nouveau rendez-vous", null, NewAppointment_OnClicked));
        actions.Children.Add(ActionButton(AwesomeCharV6.NoteSticky, "Nouvelle note", 0, NewNoteButton_OnClicked));
        actions.Children.Add(ActionButton(AwesomeCharV6.Camera, "Prendre une photo", -3, TakePhotoActionButton_OnClicked));
        actions.Children.Add(ActionButton(AwesomeCharV6.Image, "Ajouter une photo", -3, PickPhotoActionButton_OnClicked));
        actions.Children.Add(ActionButton(AwesomeCharV6.File, "Ajouter un fichier", 2, PickFileActionButton_OnClicked));
        header.Children.Add(actions);

        var content = new StackLayout { BackgroundColor = (Color)Resource("FormPageBackground") };
        content.Children.Add(header);

        var body = new StackLayout { Margin = new Thickness(10), Spacing = 8 };

        // Documents and notes counters
        var counters = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) }
        };
        counters.Children.Add(CounterButton(AwesomeCharV6.FolderOpen, "DocumentCount", "Documents ({0})", ViewDocumentsButton_OnClicked));
        var notesButton = CounterButton(AwesomeCharV6.NoteSticky, "NoteCount", "Notes ({0})", ViewNotesButton_OnClicked);
        Grid.SetColumn(notesButton, 1);
        counters.Children.Add(notesButton);
        var countersPanel = new AdaptativeGrid();
        countersPanel.Children.Add(counters);
        body.Children.Add(countersPanel);

        var sections = new AdaptativeGrid { Style = (Style)Resource("Col2") };

        // Care
        var care = new VerticalStackLayout();
        care.Children.Add(new SectionTitle { Title = "Soins", Icon = AwesomeCharV6.Stethoscope });
        var queueLabel = new Label { TextColor = Theme.CellSubTitleColor };
        queueLabel.SetBinding(Label.TextProperty, new Binding("Relation.QueueDate", converter: (IValueConverter)Resource("LongDateConverter"), stringFormat: "En attente depuis le {0}"));
        queueLabel.SetBinding(IsVisibleProperty, new Binding("IsOnQueue"));
        queueLabel.SetDynamicResource(Label.FontSizeProperty, "Small");
        care.Children.Add(queueLabel);
        var startLabel = new Label { TextColor = Theme.CellSubTitleColor };
        startLabel.SetBinding(Label.TextProperty, new Binding("Relation.StartDate", stringFormat: "Soins commencés le {0:dddd d MMMM}"));
        startLabel.SetBinding(IsVisibleProperty, new Binding("HasStartDate"));
        startLabel.SetDynamicResource(Label.FontSizeProperty, "Small");
        care.Children.Add(startLabel);
        var careDetails = new StackLayout { Style = (Style)Resource("FormSection"), Spacing = 4 };
        careDetails.Children.Add(TitleLabel("Motif"));
        careDetails.Children.Add(NullableLabel("Relation.Motive", "Aucun motif défini."));
        careDetails.Children.Add(TitleLabel("Objectif"));
        careDetails.Children.Add(NullableLabel("Relation.Goal", "Aucun objectif défini."));
        care.Children.Add(careDetails);
        sections.Children.Add(care);

        // Contact
        var contact = new VerticalStackLayout();
        contact.Children.Add(new SectionTitle { Title = "Contact", Icon = AwesomeCharV6.AddressBook });
        var contactDetails = new StackLayout { Style = (Style)Resource("FormSection"), Spacing = 4 };
        var emailTitle = TitleLabel("Email");
        emailTitle.TextColor = Theme.PrimaryText;
        contactDetails.Children.Add(emailTitle);

        var emailGrid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }
        };
        var emailLabel = NullableLabel("Relation.Patient.MailAddress", "Aucune adresse mail.");
        emailLabel.VerticalTextAlignment = TextAlignment.Center;
        Grid.SetColumn(emailLabel, 0);
        emailGrid.Children.Add(emailLabel);

        var emailButtons = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal };
        Grid.SetColumn(emailButtons, 1);
        emailButtons.SetBinding(IsVisibleProperty, new Binding("Relation", converter: (IValueConverter)Resource("NullToCollapseConverter")));

        SummaryButton = new AwesomeButtonV6
        {
            FontSize = 24,
            Margin = new Thickness(0, 0, 12, 0),
            TextColor = Theme.ThemeColor
        };
        SummaryButton.SetValue(AwesomeButtonV6.IconProperty, AwesomeCharV6.FileLines);
        SummaryButton.SetValue(AwesomeButtonV6.AwesomeStyleProperty, AwesomeStyleV6.Regular);
        SummaryButton.SetBinding(IsVisibleProperty, new Binding("Relation.Patient.MailAddress", converter: (IValueConverter)Resource("EmptyStringToCollapseConverter")));
        SummaryButton.Clicked += SummaryButton_OnClicked;
        emailButtons.Children.Add(SummaryButton);

        EmailButton = new AwesomeButtonV6
        {
            FontSize = 24,
            Margin = new Thickness(0),
            TextColor = Theme.ThemeColor,
            VerticalOptions = LayoutOptions.Start,
            BackgroundColor = Colors.Transparent
        };
        EmailButton.SetValue(AwesomeButtonV6.IconProperty, AwesomeCharV6.Envelope);
        EmailButton.SetBinding(IsVisibleProperty, new Binding("Relation.Patient.MailAddress", converter: (IValueConverter)Resource("EmptyStringToCollapseConverter")));
        EmailButton.Clicked += EmailButton_OnClicked;
        emailButtons.Children.Add(EmailButton);
        emailGrid.Children.Add(emailButtons);
        contactDetails.Children.Add(emailGrid);

        contactDetails.Children.Add(TitleLabel("Adresse"));
        var noAddressLabel = new Label { Text = "Aucune adresse définie.", Style = (Style)Resource("NoInfoLabel") };
        noAddressLabel.SetBinding(IsVisibleProperty, new Binding("AddressVisibility", converter: (IValueConverter)Resource("InverseBoolConverter")));
        contactDetails.Children.Add(noAddressLabel);

        var addressGrid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }
        };
        addressGrid.SetBinding(IsVisibleProperty, new Binding("AddressVisibility"));
        var addressLines = new StackLayout { Orientation = StackOrientation.Vertical };
        addressLines.Children.Add(ValueLabel("Relation.Patient.Address"));
        addressLines.Children.Add(ValueLabel("Relation.Patient.ZipCodeCity"));
        addressGrid.Children.Add(addressLines);

        AddressButton = new AwesomeButtonV6
        {
            FontSize = 24,
            TextColor = Theme.ThemeColor,
            VerticalOptions = LayoutOptions.Start,
            BackgroundColor = Colors.Transparent
        };
        AddressButton.SetValue(AwesomeButtonV6.IconProperty, AwesomeCharV6.LocationDot);
        Grid.SetColumn(AddressButton, 1);
        AddressButton.Clicked += AddressButton_OnClicked;
        addressGrid.Children.Add(AddressButton);
        contactDetails.Children.Add(addressGrid);

        var phonePanel = new PhonePanel();
        phonePanel.SetBinding(PhonePanel.AppointmentsProperty, new Binding("Appointments"));
        phonePanel.SetBinding(PhonePanel.PhoneNumbersProperty, new Binding("Relation.Patient.PhoneNumbers"));
        phonePanel.SetBinding(PhonePanel.HasAppointmentsProperty, new Binding("HasAppointments"));
        phonePanel.LoadAppointments += PhonePanel_OnLoadAppointments;
        contactDetails.Children.Add(phonePanel);
        contact.Children.Add(contactDetails);
        sections.Children.Add(contact);

        // Personal information
        var information = new VerticalStackLayout();
        information.Children.Add(new SectionTitle { Title = "Informations", Icon = AwesomeCharV6.CircleInfo });
        var informationDetails = new StackLayout { Style = (Style)Resource("FormSection"), Spacing = 4 };
        informationDetails.Children.Add(TitleLabel("Sexe"));
        informationDetails.Children.Add(NullableLabel("Relation.Patient.Gender", "Non renseigné."));
        informationDetails.Children.Add(TitleLabel("Profession"));
        informationDetails.Children.Add(NullableLabel("Relation.Patient.Job", "Non renseignée."));
        informationDetails.Children.Add(TitleLabel("Date de naissance"));
        informationDetails.Children.Add(NullableLabel("Relation.Patient.BirthDate", "Non renseignée.", "{0:dddd d MMMM yyyy}"));
        information.Children.Add(informationDetails);
        sections.Children.Add(information);

        // Online account
        var account = new VerticalStackLayout();
        account.Children.Add(new SectionTitle { Title = "Compte en ligne", Icon = AwesomeCharV6.Globe });
        var accountDetails = new StackLayout { Style = (Style)Resource("FormSection") };
        var noAccountLabel = new Label { Text = "Ce patient ne possède pas de compte en ligne.", Style = (Style)Resource("NoInfoLabel") };
        noAccountLabel.SetBinding(IsVisibleProperty, new Binding("Relation.Patient.ApplicationUserId", converter: (IValueConverter)Resource("NullToVisibleConverter")));
        accountDetails.Children.Add(noAccountLabel);

        PatientAccountPanel = new StackLayout();
        PatientAccountPanel.SetBinding(IsVisibleProperty, new Binding("Relation.Patient.ApplicationUserId", converter: (IValueConverter)Resource("NullToCollapseConverter")));
        PatientAccountPanel.Children.Add(TitleLabel("Nombre max de créneaux réservables en ligne"));
        PatientAccountPanel.Children.Add(ValueLabel("Relation.AppointmentMaxToTake"));
        PatientAccountPanel.Children.Add(TitleLabel("Nombre max de créneaux réservables par semaine"));
        PatientAccountPanel.Children.Add(ValueLabel("Relation.AppointmentMaxInAWeek"));
        PatientAccountPanel.Children.Add(TitleLabel("Confirmation automatique des rendez-vous"));
        PatientAccountPanel.Children.Add(ValueLabel("Relation.IsRdvAutomaticallyConfirmed", "BoolToStringConverter"));
        PatientAccountPanel.Children.Add(TitleLabel("Réservation en ligne"));
        PatientAccountPanel.Children.Add(ValueLabel("Relation.IsPatientBlocked", "InverseBoolToStringConverter"));
        PatientAccountPanel.Children.Add(TitleLabel("Filtrer les créneaux disponibles"));
        var noFilterLabel = new Label { Text = "Non", TextColor = Theme.SecondaryText };
        noFilterLabel.SetBinding(IsVisibleProperty, new Binding("Relation.FilterSlots", converter: (IValueConverter)Resource("InverseBoolConverter")));
        PatientAccountPanel.Children.Add(noFilterLabel);
        var filterLabel = ValueLabel("Relation.FilterString");
        filterLabel.SetBinding(IsVisibleProperty, new Binding("Relation.FilterSlots"));
        PatientAccountPanel.Children.Add(filterLabel);
        accountDetails.Children.Add(PatientAccountPanel);
        account.Children.Add(accountDetails);
        sections.Children.Add(account);

        body.Children.Add(sections);
        body.Children.Add(new BoxView
        {
            HeightRequest = 1,
            Color = Colors.Transparent,
            Margin = new Thickness(0, 60, 0, 0)
        });
        content.Children.Add(body);

        var scroll = new ScrollView { Content = content };

        var workInProgress = new Microsoft.Maui.Controls.Frame
        {
            Style = (Style)Resource("WorkInProgressFrame"),
            Content = new ActivityIndicatorForm { Color = Colors.White }
        };
        workInProgress.SetBinding(IsVisibleProperty, new Binding("WorkInProgress"));

        var root = new Grid();
        root.Children.Add(background);
        root.Children.Add(scroll);
        root.Children.Add(workInProgress);
        Content = root;
    }
}
