using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.Xaml.PatientsView;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.AssetMotiveViews;
using LannoTix.Core.Views.Xaml.PrescriptionViews;

namespace LannoTix.Core.Views.Xaml.Agenda.NewSlotViews;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewSlotAddPatientView : ContentPageBase
{
    private NewSlotAddPatientView This;
    private Grid SelectPatientGrid;
    private Button RemoveButton;
    private StackLayout NewPatientGrid;
    private FrameEntry DurationEntry;

    private readonly NewSlotAddPatientViewModel _viewModel;
    private readonly DateTime _dateTime;
    private readonly string _userId;
    private readonly bool _isPrivate;
    private bool _isLock;
    private bool _isLoaded;

    /// <summary>
    /// Rendez-vous patient (isPrivate false) ou personnel (true) sur le créneau choisi dans NewSlotDispatcher.
    /// </summary>
    public NewSlotAddPatientView(DateTime dateTime, string userId, bool isPrivate)
    {
        _dateTime = dateTime;
        _userId = userId;
        _isPrivate = isPrivate;
        BindingContext = _viewModel = new NewSlotAddPatientViewModel();
#if ANDROID
        InitializeComponent();
#endif
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Une seule fois : la page réapparaît à la fermeture du choix du patient, la saisie est gardée.
        if (_isLoaded) return;
        _isLoaded = true;
        await _viewModel.Initialize(_dateTime, _isPrivate, _userId);
    }

    private async void Add_OnClicked(object sender, EventArgs e)
    {
        // Same lock as NewSlotView: a second tap while the slot is sent does nothing.
        if (_isLock) return;
        _isLock = true;

        if (await _viewModel.AddPatient())
        {
            await Navigation.PopModalAsync();
        }

        _isLock = false;
    }

    private async void CloseButton_OnClicked(object sender, EventArgs e)
    {
        if (_isLock) return;
        _isLock = true;

        await Navigation.PopModalAsync();

        _isLock = false;
    }

    private void NewPatientButton_OnClicked(object sender, EventArgs e)
    {
        _viewModel.DefineNewPatient();
    }

    private async void SelectPatientButton_OnClicked(object sender, EventArgs e)
    {
        var patientsListView = new PatientsListView(PatientCallBack);
        patientsListView.SetViewModel(new PatientsViewModel());
        await Navigation.PushModalAsync(patientsListView);
    }

    private async Task PatientCallBack(Patient patient)
    {
        await Navigation.PopModalAsync();
        await _viewModel.SetPatient(patient);
    }

    private void CancelPatientButton_OnClicked(object sender, EventArgs e)
    {
        _viewModel.CancelPatientSelection();
    }

    private async void RecurrenceCount_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // Same bounds as AppointmentEdit: 1 to 52 weeks.
        var entry = (Entry) sender;
        if (int.TryParse(entry.Text, out var newValue))
        {
            if (newValue > 52)
            {
                entry.Text = 52.ToString();
            }

            if (newValue < 1)
            {
                entry.Text = 1.ToString();
            }
        }

        await _viewModel.CheckAppointments();
    }

    private async void MotivesAssetsSelectorView_OnMotiveSelected(object sender, Motive e)
    {
        if (_viewModel.SelectMotive(e))
        {
            await AnimationHelper.FocusAnimation(DurationEntry.Entry);
        }
    }

    private void InitializeComponent()
    {
        object FindResource(string key) =>
            Resources.TryGetValue(key, out var value) ? value : Application.Current!.Resources[key];

        var inverseBool = (IValueConverter)FindResource("InverseBoolConverter");

        This = this;
        SetValue(ControlTemplateProperty, FindResource("TemplateBase"));
        SetValue(BackgroundColorProperty, FindResource("FormPageBackground"));
        SetBinding(TitleProperty, new Binding("Title"));

        var rootGrid = new Grid();
        rootGrid.SetBinding(IsVisibleProperty, new Binding("IsBusy", converter: inverseBool));

        var scrollView = new ScrollView();

        var formGrid = new AdaptativeGrid { Padding = new Thickness(10) };
        formGrid.SetBinding(IsVisibleProperty, new Binding("IsBusy", converter: inverseBool));

        formGrid.Children.Add(new SectionTitle { Icon = AwesomeCharV6.CalendarDays, Title = "Créneau" });

        // Slot
        var slotSection = new StackLayout
        {
            Padding = new Thickness(5),
            Style = (Style)FindResource("FormSection")
        };

        var datePicker = new FrameDatePicker();
        datePicker.SetValue(FrameDatePicker.PlaceholderProperty, "Date");
        datePicker.SetValue(FrameDatePicker.PlaceholderIconProperty, AwesomeCharV6.CalendarDays);
        datePicker.SetBinding(FrameDatePicker.DateProperty, new Binding("Date"));
        slotSection.Children.Add(datePicker);

        var timePicker = new FrameTimePicker();
        timePicker.SetValue(FrameTimePicker.PlaceholderProperty, "Heure");
        timePicker.SetValue(FrameTimePicker.PlaceholderIconProperty, AwesomeCharV6.Clock);
        timePicker.SetBinding(FrameTimePicker.TimeProperty, new Binding("Time"));
        slotSection.Children.Add(timePicker);

        var durationEntry = new FrameEntry();
        DurationEntry = durationEntry;
        durationEntry.SetValue(FrameEntry.PlaceholderIconProperty, AwesomeCharV6.HourglassHalf);
        durationEntry.SetValue(FrameEntry.PlaceholderProperty, "Durée du créneau (en min)");
        durationEntry.SetBinding(FrameEntry.TextProperty, new Binding("Duration"));
        durationEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Numeric);
        slotSection.Children.Add(durationEntry);

        var subjectEntry = new FrameEntry();
        subjectEntry.SetBinding(FrameEntry.TextProperty, new Binding("Subject"));
        subjectEntry.SetBinding(IsVisibleProperty, new Binding("IsPrivate"));
        subjectEntry.SetValue(FrameEntry.PlaceholderProperty, "Titre");
        subjectEntry.SetValue(FrameEntry.PlaceholderIconProperty, AwesomeCharV6.Heading);
        slotSection.Children.Add(subjectEntry);

        formGrid.Children.Add(slotSection);

        // Patient
        var patientTitle = new SectionTitle { Icon = AwesomeCharV6.User, Title = "Patient" };
        patientTitle.SetBinding(IsVisibleProperty, new Binding("IsPrivate", converter: inverseBool));
        formGrid.Children.Add(patientTitle);

        var patientSection = new Grid { Style = (Style)FindResource("FormSection") };
        patientSection.SetBinding(IsVisibleProperty, new Binding("IsPrivate", converter: inverseBool));

        var choosePatientGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        choosePatientGrid.SetBinding(IsVisibleProperty, new Binding("IsPatientDefined", converter: inverseBool));

        var newPatientButton = new Button { Text = "Nouveau patient", Margin = new Thickness(2) };
        newPatientButton.Clicked += NewPatientButton_OnClicked;
        choosePatientGrid.Children.Add(newPatientButton);

        var selectPatientButton = new Button { Text = "Sélectionner", Margin = new Thickness(2) };
        Grid.SetColumn(selectPatientButton, 1);
        selectPatientButton.Clicked += SelectPatientButton_OnClicked;
        choosePatientGrid.Children.Add(selectPatientButton);

        patientSection.Children.Add(choosePatientGrid);

        var definedPatientGrid = new Grid();
        definedPatientGrid.SetBinding(IsVisibleProperty, new Binding("IsPatientDefined"));

        var selectPatientGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        SelectPatientGrid = selectPatientGrid;
        selectPatientGrid.SetBinding(IsVisibleProperty, new Binding("IsNewPatient", converter: inverseBool));

        var patientNameLabel = new Label { TextColor = Theme.SecondaryText, FontSize = 20 };
        patientNameLabel.SetBinding(Label.TextProperty, new Binding("PatientName"));
        selectPatientGrid.Children.Add(patientNameLabel);

        var removeButton = new Button { Padding = new Thickness(10, 5), Text = "Retirer" };
        RemoveButton = removeButton;
        Grid.SetColumn(removeButton, 1);
        removeButton.Clicked += CancelPatientButton_OnClicked;
        selectPatientGrid.Children.Add(removeButton);

        definedPatientGrid.Children.Add(selectPatientGrid);

        var newPatientLayout = new StackLayout();
        NewPatientGrid = newPatientLayout;
        newPatientLayout.SetBinding(IsVisibleProperty, new Binding("IsNewPatient"));

        var newPatientHeader = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        newPatientHeader.Children.Add(new Label { Text = "Nouveau patient", FontSize = 20 });

        var removeNewPatientButton = new Button { Text = "Retirer", Padding = new Thickness(5, 0) };
        Grid.SetColumn(removeNewPatientButton, 1);
        removeNewPatientButton.Clicked += CancelPatientButton_OnClicked;
        newPatientHeader.Children.Add(removeNewPatientButton);

        newPatientLayout.Children.Add(newPatientHeader);

        var lastNameEntry = new FrameEntry();
        lastNameEntry.SetValue(FrameEntry.PlaceholderProperty, "Nom");
        lastNameEntry.SetBinding(FrameEntry.TextProperty, new Binding("LastName"));
        lastNameEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Create(KeyboardFlags.None));
        newPatientLayout.Children.Add(lastNameEntry);

        var firstNameEntry = new FrameEntry();
        firstNameEntry.SetValue(FrameEntry.PlaceholderProperty, "Prénom");
        firstNameEntry.SetBinding(FrameEntry.TextProperty, new Binding("FirstName"));
        firstNameEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Create(KeyboardFlags.None));
        newPatientLayout.Children.Add(firstNameEntry);

        var addressEntry = new FrameEntry();
        addressEntry.SetValue(FrameEntry.PlaceholderProperty, "Adresse");
        addressEntry.SetValue(FrameEntry.PlaceholderIconProperty, AwesomeCharV6.LocationDot);
        addressEntry.SetBinding(FrameEntry.TextProperty, new Binding("Address"));
        newPatientLayout.Children.Add(addressEntry);

        var contactGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        var zipcodeEntry = new FrameEntry();
        zipcodeEntry.SetValue(FrameEntry.PlaceholderProperty, "Code postal");
        zipcodeEntry.SetBinding(FrameEntry.TextProperty, new Binding("Zipcode"));
        contactGrid.Children.Add(zipcodeEntry);

        var cityEntry = new FrameEntry();
        Grid.SetColumn(cityEntry, 1);
        Grid.SetRow(cityEntry, 0);
        cityEntry.SetValue(FrameEntry.PlaceholderProperty, "Ville");
        cityEntry.SetBinding(FrameEntry.TextProperty, new Binding("City"));
        contactGrid.Children.Add(cityEntry);

        var phoneEntry = new FrameEntry();
        Grid.SetColumn(phoneEntry, 0);
        Grid.SetRow(phoneEntry, 1);
        phoneEntry.SetValue(FrameEntry.PlaceholderProperty, "Téléphone");
        phoneEntry.SetValue(FrameEntry.PlaceholderIconProperty, AwesomeCharV6.Phone);
        phoneEntry.SetBinding(FrameEntry.TextProperty, new Binding("Phone"));
        phoneEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Telephone);
        contactGrid.Children.Add(phoneEntry);

        var mailEntry = new FrameEntry();
        Grid.SetColumn(mailEntry, 1);
        Grid.SetRow(mailEntry, 1);
        mailEntry.SetValue(FrameEntry.PlaceholderProperty, "Email");
        mailEntry.SetValue(FrameEntry.PlaceholderIconProperty, AwesomeCharV6.At);
        mailEntry.SetBinding(FrameEntry.TextProperty, new Binding("Mail"));
        mailEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Email);
        contactGrid.Children.Add(mailEntry);

        var birthDatePicker = new FrameNullableDatePicker();
        Grid.SetColumn(birthDatePicker, 0);
        Grid.SetRow(birthDatePicker, 2);
        Grid.SetColumnSpan(birthDatePicker, 2);
        birthDatePicker.SetValue(FrameNullableDatePicker.PlaceholderProperty, "Date de naissance");
        birthDatePicker.SetValue(FrameNullableDatePicker.PlaceholderIconProperty, AwesomeCharV6.CalendarDays);
        birthDatePicker.SetBinding(FrameNullableDatePicker.DateProperty, new Binding("BirthDate"));
        contactGrid.Children.Add(birthDatePicker);

        var patientIcons = new FrameIcons();
        patientIcons.SetBinding(FrameIcons.IconsProperty, new Binding("Icons"));
        Grid.SetColumn(patientIcons, 0);
        Grid.SetRow(patientIcons, 3);
        Grid.SetColumnSpan(patientIcons, 2);
        patientIcons.Style = (Style)FindResource("FormSection");
        patientIcons.Margin = new Thickness(0, 0, 0, 8);
        contactGrid.Children.Add(patientIcons);

        newPatientLayout.Children.Add(contactGrid);
        definedPatientGrid.Children.Add(newPatientLayout);
        patientSection.Children.Add(definedPatientGrid);
        formGrid.Children.Add(patientSection);

        // Motives, assets and prescriptions
        var motivesSelector = new MotivesSelectorView();
        motivesSelector.SetBinding(MotiveAssetBaseView.MotivesProperty, new Binding("Motives"));
        motivesSelector.SetBinding(MotiveAssetBaseView.AssetsProperty, new Binding("Assets"));
        motivesSelector.IsForm = true;
        motivesSelector.MotiveSelected += MotivesAssetsSelectorView_OnMotiveSelected;
        formGrid.Children.Add(motivesSelector);

        var assetsSelector = new AssetsSelectorView();
        assetsSelector.SetBinding(MotiveAssetBaseView.AssetsProperty, new Binding("Assets"));
        assetsSelector.IsForm = true;
        formGrid.Children.Add(assetsSelector);

        var prescriptionsSelector = new PrescriptionsSelectorView();
        prescriptionsSelector.SetBinding(BindingContextProperty, new Binding("PrescriptionsSelectorViewModel"));
        prescriptionsSelector.SetBinding(IsVisibleProperty,
            new Binding("BindingContext.IsPrivate", converter: inverseBool, source: this));
        formGrid.Children.Add(prescriptionsSelector);

        // Appointment
        formGrid.Children.Add(new SectionTitle { Icon = AwesomeCharV6.CalendarCheck, Title = "Rendez-vous" });

        var appointmentSection = new StackLayout { Style = (Style)FindResource("FormSection") };

        var noteEditor = new FrameEditor();
        noteEditor.SetValue(FrameEditor.PlaceholderProperty, "Note");
        noteEditor.SetBinding(FrameEditor.TextProperty, new Binding("Description"));
        noteEditor.MinimumHeightRequest = 100;
        appointmentSection.Children.Add(noteEditor);

        var confirmCheckBox = new CheckBoxLabel();
        confirmCheckBox.SetValue(CheckBoxLabel.TextProperty, "Confirmer");
        confirmCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("IsRdvConfirmed"));
        appointmentSection.Children.Add(confirmCheckBox);

        var notificationGrid = new Grid();
        notificationGrid.SetBinding(IsVisibleProperty, new Binding("IsRdvConfirmed", converter: inverseBool));

        var notificationLayout = new StackLayout();
        notificationLayout.SetBinding(IsVisibleProperty, new Binding("IsNewPatient", converter: inverseBool));

        var patientConfirmCheckBox = new CheckBoxLabel();
        patientConfirmCheckBox.SetValue(CheckBoxLabel.TextProperty, "Le patient peut confirmer");
        patientConfirmCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("CanPatientConfirm"));
        notificationLayout.Children.Add(patientConfirmCheckBox);

        var sendMailCheckBox = new CheckBoxLabel();
        sendMailCheckBox.SetValue(CheckBoxLabel.TextProperty, "Envoyer un email");
        sendMailCheckBox.SetBinding(IsVisibleProperty, new Binding("CanPatientConfirm"));
        sendMailCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("SendMail"));
        notificationLayout.Children.Add(sendMailCheckBox);

        var sendSmsCheckBox = new CheckBoxLabel();
        sendSmsCheckBox.SetValue(CheckBoxLabel.TextProperty, "Envoyer un SMS (via CybeLor)");
        sendSmsCheckBox.SetBinding(IsVisibleProperty, new Binding("CanPatientConfirm"));
        sendSmsCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("SendSms"));
        notificationLayout.Children.Add(sendSmsCheckBox);

        notificationGrid.Children.Add(notificationLayout);
        appointmentSection.Children.Add(notificationGrid);

        var atHomeCheckBox = new CheckBoxLabel();
        atHomeCheckBox.SetValue(CheckBoxLabel.TextProperty, "Séance à domicile");
        atHomeCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("IsAtHome"));
        appointmentSection.Children.Add(atHomeCheckBox);

        // Recurrence
        var recurrenceLayout = new StackLayout();

        var recurrenceGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(60))
            }
        };

        var recurringCheckBox = new CheckBoxLabel();
        Grid.SetRow(recurringCheckBox, 0);
        Grid.SetColumn(recurringCheckBox, 0);
        Grid.SetColumnSpan(recurringCheckBox, 2);
        recurringCheckBox.SetValue(CheckBoxLabel.TextProperty, "Récurrent");
        recurringCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("IsRecurring"));
        recurrenceGrid.Children.Add(recurringCheckBox);

        var weeksLabel = new Label { Text = "Nombre de semaines", VerticalOptions = LayoutOptions.Center };
        Grid.SetColumn(weeksLabel, 0);
        Grid.SetRow(weeksLabel, 1);
        weeksLabel.SetBinding(IsVisibleProperty, new Binding("IsRecurring"));
        recurrenceGrid.Children.Add(weeksLabel);

        var recurrenceCountEntry = new Entry { Keyboard = Keyboard.Numeric };
        Grid.SetColumn(recurrenceCountEntry, 1);
        Grid.SetRow(recurrenceCountEntry, 1);
        recurrenceCountEntry.SetBinding(IsVisibleProperty, new Binding("IsRecurring"));
        recurrenceCountEntry.SetBinding(Entry.TextProperty, new Binding("RecurrenceCount"));
        recurrenceCountEntry.TextChanged += RecurrenceCount_OnTextChanged;
        recurrenceGrid.Children.Add(recurrenceCountEntry);

        recurrenceLayout.Children.Add(recurrenceGrid);

        var checkMessageLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
        checkMessageLabel.SetBinding(IsVisibleProperty, new Binding("IsRecurring"));
        checkMessageLabel.SetBinding(Label.TextProperty, new Binding("CheckMessage"));
        recurrenceLayout.Children.Add(checkMessageLabel);

        var checksLayout = new StackLayout { Spacing = 0 };
        checksLayout.SetBinding(IsVisibleProperty, new Binding("IsRecurring"));
        checksLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AppointmentCheckDtos"));
        BindableLayout.SetItemTemplate(checksLayout, CreateAppointmentCheckTemplate());
        recurrenceLayout.Children.Add(checksLayout);

        appointmentSection.Children.Add(recurrenceLayout);
        formGrid.Children.Add(appointmentSection);

        // Actions
        var addButton = new Button { Text = "Ajouter" };
        addButton.Clicked += Add_OnClicked;
        formGrid.Children.Add(addButton);

        var closeButton = new Button { Text = "Retour", Style = (Style)FindResource("SecondaryButton") };
        closeButton.Clicked += CloseButton_OnClicked;
        formGrid.Children.Add(closeButton);

        scrollView.Content = formGrid;
        rootGrid.Children.Add(scrollView);
        Content = rootGrid;
    }
}
