/*
 * Edits a series of appointments in a popup whose whole layout is built in code by
 * InitializeComponent and bound to the SerieInfoViewModel passed to the constructor. The patient
 * comes either from a modal patient list or from the new-patient fields, and motives, assets,
 * prescriptions, duration and options are edited beside it. Each handler forwards the user's
 * action to the same view model, and Initialize runs whenever the page appears and after an
 * appointment is removed. The slot-selection button closes the popup, while Send closes it only on
 * success.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.Views.MarkupExtensions;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.AssetMotiveViews;
using LannoTix.Core.Views.Xaml.PatientsView;
using LannoTix.Core.Views.Xaml.PrescriptionViews;


namespace LannoTix.Core.Views.Xaml.Agenda;

public partial class SerieInfoView : PopupPage
{
    #region Fields

    /// <summary>
    /// These are set only in InitializeComponent; of them, only DurationEntry is read by a handler,
    /// as the focus target.
    /// </summary>
    private Grid SelectPatientGrid;
    private Button ChooseButton;
    private Button RemoveButton;
    private StackLayout NewPatientGrid;
    private FrameEntry DurationEntry;

    private readonly SerieInfoViewModel _viewModel;

    #endregion

    /// <summary>
    /// La série de rendez-vous en cours de l'agenda (AgendaViewModel.SerieInfo).
    /// </summary>
    public SerieInfoView(SerieInfoViewModel serieInfo)
    {
        InitializeComponent();
        // The same instance is both the binding context and the target of every handler.
        BindingContext = _viewModel = serieInfo;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // This runs on every appearance of the page, not just the first.
        await _viewModel.Initialize();
    }

    #region Handlers

    private async void SelectPatientButton_OnClicked(object sender, EventArgs e)
    {
        // The list is given PatientCallBack, which it calls with the chosen patient.
        var patientsListView = new PatientsListView(PatientCallBack);
        patientsListView.SetViewModel(new PatientsViewModel());
        await Navigation.PushModalAsync(patientsListView);
    }

    private async Task PatientCallBack(Patient patient)
    {
        // The modal list is closed before the patient is applied to the view model.
        await Navigation.PopModalAsync();
        await _viewModel.SetPatient(patient);
    }

    private void CancelPatientButton_OnClicked(object sender, EventArgs e)
    {
        _viewModel.CancelPatientSelection();
    }

    private async void MotivesAssetsSelectorView_OnMotiveSelected(object sender, Motive e)
    {
        // Focus moves to the duration entry only when MotiveSelected returns true.
        if (_viewModel.MotiveSelected(e))
        {
            await AnimationHelper.FocusAnimation(DurationEntry.Entry);
        }
    }

    private void DurationEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // Every selected slot takes the new duration.
        _viewModel.UpdateAppointments();
    }

    private async void RemoveAppointmentButton_OnClicked(object sender, EventArgs e)
    {
        // The tapped button inherits the appointment card's binding context; any other context
        // leaves the list untouched.
        if ((sender as BindableObject)?.BindingContext is not Appointment appointment)
        {
            return;
        }

        _viewModel.RemoveAppointment(appointment);
        // Initialize hands the list back sorted as a new instance, so the cards are redrawn.
        await _viewModel.Initialize();
    }

    /// <summary>
    /// Back to the agenda to pick the slots of the series.
    /// </summary>
    private async void ValidateButton_OnClicked(object sender, EventArgs e)
    {
        // Closes without sending, so nothing is saved here.
        await OnClose();
    }

    private async void SendButton_OnClicked(object sender, EventArgs e)
    {
        // On false the popup stays open with everything entered still in place.
        if (await _viewModel.Send())
        {
            await OnClose();
        }
    }

    #endregion

    #region Layout

    /// <summary>
    /// Builds the page in code. Each resource is looked up on the page first, then the application.
    /// A missing key yields null, so the style or converter it feeds is left unset.
    /// </summary>
    private void InitializeComponent()
    {
        object Resource(string key)
        {
            if (this.Resources.TryGetValue(key, out var local))
            {
                return local;
            }

            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
        }

        var inverseBoolConverter = (IValueConverter)Resource("InverseBoolConverter");

        this.Title = "Série de rendez-vous";
        this.ControlTemplate = (ControlTemplate)Resource("TemplateBaseModal");
        this.SetBinding(Page.IsBusyProperty, new Binding("IsBusy"));

        var scrollView = new ScrollView();
        var mainGrid = new AdaptativeGrid { Margin = new Thickness(10d) };

        // Patient
        var patientStack = new StackLayout();
        patientStack.Children.Add(new SectionTitle { Icon = AwesomeCharV6.User, Title = "Patient" });

        var patientSection = new StackLayout { Style = (Style)Resource("FormSection") };

        var newPatientCheckBox = new CheckBoxLabel();
        newPatientCheckBox.SetValue(CheckBoxLabel.TextProperty, "Nouveau patient");
        newPatientCheckBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPatientSelected", converter: inverseBoolConverter));
        newPatientCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("ManyRdvModel.IsNewPatient"));
        patientSection.Children.Add(newPatientCheckBox);

        this.SelectPatientGrid = new Grid();
        this.SelectPatientGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ManyRdvModel.IsNewPatient", converter: inverseBoolConverter));
        this.SelectPatientGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        this.SelectPatientGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var patientNameLabel = new LabelNullable();
        patientNameLabel.SetValue(Label.TextColorProperty, Theme.SecondaryText);
        patientNameLabel.SetBinding(LabelNullable.TextNullableProperty, new Binding("PatientName"));
        patientNameLabel.TextWhenNull = "Aucun patient sélectionné.";
        this.SelectPatientGrid.Children.Add(patientNameLabel);

        this.ChooseButton = new Button { Text = "Choisir" };
        Grid.SetColumn(this.ChooseButton, 1);
        this.ChooseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPatientSelected", converter: inverseBoolConverter));
        this.ChooseButton.Clicked += this.SelectPatientButton_OnClicked;
        this.SelectPatientGrid.Children.Add(this.ChooseButton);

        this.RemoveButton = new Button { Text = "Retirer" };
        Grid.SetColumn(this.RemoveButton, 1);
        this.RemoveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPatientSelected"));
        this.RemoveButton.Clicked += this.CancelPatientButton_OnClicked;
        this.SelectPatientGrid.Children.Add(this.RemoveButton);

        patientSection.Children.Add(this.SelectPatientGrid);

        this.NewPatientGrid = new StackLayout();
        this.NewPatientGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ManyRdvModel.IsNewPatient"));

        var lastNameEntry = new FrameEntry();
        lastNameEntry.SetValue(FrameEntry.PlaceholderProperty, "Nom");
        lastNameEntry.SetBinding(FrameEntry.TextProperty, new Binding("ManyRdvModel.LastName"));
        lastNameEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Create(KeyboardFlags.None));
        this.NewPatientGrid.Children.Add(lastNameEntry);

        var firstNameEntry = new FrameEntry();
        firstNameEntry.SetValue(FrameEntry.PlaceholderProperty, "Prénom");
        firstNameEntry.SetBinding(FrameEntry.TextProperty, new Binding("ManyRdvModel.FirstName"));
        firstNameEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Create(KeyboardFlags.None));
        this.NewPatientGrid.Children.Add(firstNameEntry);

        var addressEntry = new FrameEntry();
        addressEntry.SetValue(FrameEntry.PlaceholderProperty, "Adresse");
        addressEntry.SetValue(FrameEntry.PlaceholderIconProperty, AwesomeCharV6.LocationDot);
        addressEntry.SetBinding(FrameEntry.TextProperty, new Binding("ManyRdvModel.Address"));
        this.NewPatientGrid.Children.Add(addressEntry);

        var contactGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)),
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto))
        };

        var zipcodeEntry = new FrameEntry();
        zipcodeEntry.SetValue(FrameEntry.PlaceholderProperty, "Code postal");
        zipcodeEntry.SetBinding(FrameEntry.TextProperty, new Binding("ManyRdvModel.Zipcode"));
        contactGrid.Children.Add(zipcodeEntry);

        var cityEntry = new FrameEntry();
        Grid.SetColumn(cityEntry, 1);
        Grid.SetRow(cityEntry, 0);
        cityEntry.SetValue(FrameEntry.PlaceholderProperty, "Ville");
        cityEntry.SetBinding(FrameEntry.TextProperty, new Binding("ManyRdvModel.City"));
        contactGrid.Children.Add(cityEntry);

        var phoneEntry = new FrameEntry();
        Grid.SetColumn(phoneEntry, 0);
        Grid.SetRow(phoneEntry, 1);
        phoneEntry.SetValue(FrameEntry.PlaceholderProperty, "Téléphone");
        phoneEntry.SetValue(FrameEntry.PlaceholderIconProperty, AwesomeCharV6.Phone);
        phoneEntry.SetBinding(FrameEntry.TextProperty, new Binding("ManyRdvModel.PhoneNumber.Phone"));
        phoneEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Telephone);
        contactGrid.Children.Add(phoneEntry);

        var emailEntry = new FrameEntry();
        Grid.SetColumn(emailEntry, 1);
        Grid.SetRow(emailEntry, 1);
        emailEntry.SetValue(FrameEntry.PlaceholderProperty, "Email");
        emailEntry.SetValue(FrameEntry.PlaceholderIconProperty, AwesomeCharV6.At);
        emailEntry.SetBinding(FrameEntry.TextProperty, new Binding("ManyRdvModel.Email"));
        emailEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Email);
        contactGrid.Children.Add(emailEntry);

        var birthDatePicker = new FrameNullableDatePicker();
        Grid.SetColumn(birthDatePicker, 0);
        Grid.SetRow(birthDatePicker, 2);
        Grid.SetColumnSpan(birthDatePicker, 2);
        birthDatePicker.SetValue(FrameNullableDatePicker.PlaceholderProperty, "Date de naissance");
        birthDatePicker.SetValue(FrameNullableDatePicker.PlaceholderIconProperty, AwesomeCharV6.CalendarDays);
        birthDatePicker.SetBinding(FrameNullableDatePicker.DateProperty, new Binding("ManyRdvModel.BirthDate"));
        contactGrid.Children.Add(birthDatePicker);

        var patientIcons = new FrameIcons();
        patientIcons.SetBinding(FrameIcons.IconsProperty, new Binding("ManyRdvModel.Icons"));
        Grid.SetColumn(patientIcons, 0);
        Grid.SetRow(patientIcons, 3);
        Grid.SetColumnSpan(patientIcons, 2);
        patientIcons.Style = (Style)Resource("FormSection");
        patientIcons.Margin = new Thickness(0d, 0d, 0d, 8d);
        contactGrid.Children.Add(patientIcons);

        this.NewPatientGrid.Children.Add(contactGrid);
        patientSection.Children.Add(this.NewPatientGrid);

        var noteEditor = new FrameEditor();
        noteEditor.SetBinding(FrameEditor.TextProperty, new Binding("ManyRdvModel.Description"));
        noteEditor.SetValue(FrameEditor.PlaceholderProperty, "Note");
        noteEditor.MinimumHeightRequest = 100d;
        patientSection.Children.Add(noteEditor);

        patientStack.Children.Add(patientSection);
        mainGrid.Children.Add(patientStack);

        // Motives, assets and prescriptions
        var motivesSelector = new MotivesSelectorView();
        motivesSelector.SetBinding(MotiveAssetBaseView.MotivesProperty, new Binding("Motives"));
        motivesSelector.SetBinding(MotiveAssetBaseView.AssetsProperty, new Binding("Assets"));
        motivesSelector.Margin = new Thickness(0d, 10d);
        motivesSelector.IsForm = true;
        motivesSelector.MotiveSelected += this.MotivesAssetsSelectorView_OnMotiveSelected;
        mainGrid.Children.Add(motivesSelector);

        var assetsSelector = new AssetsSelectorView();
        assetsSelector.SetBinding(MotiveAssetBaseView.AssetsProperty, new Binding("Assets"));
        assetsSelector.Margin = new Thickness(0d, 10d);
        assetsSelector.IsForm = true;
        mainGrid.Children.Add(assetsSelector);

        var prescriptionsSelector = new PrescriptionsSelectorView();
        prescriptionsSelector.SetBinding(BindableObject.BindingContextProperty, new Binding("PrescriptionsSelectorViewModel"));
        mainGrid.Children.Add(prescriptionsSelector);

        // Options
        var optionsSection = new StackLayout { Style = (Style)Resource("FormSection") };

        this.DurationEntry = new FrameEntry();
        this.DurationEntry.SetValue(FrameEntry.PlaceholderProperty, "Durée (en min)");
        this.DurationEntry.SetBinding(FrameEntry.TextProperty, new Binding("ManyRdvModel.NewDuration"));
        this.DurationEntry.SetValue(FrameEntry.KeyboardProperty, Keyboard.Numeric);
        this.DurationEntry.TextChanged += this.DurationEntry_OnTextChanged;
        optionsSection.Children.Add(this.DurationEntry);

        var confirmedCheckBox = new CheckBoxLabel();
        confirmedCheckBox.SetValue(CheckBoxLabel.TextProperty, "Confirmer");
        confirmedCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("ManyRdvModel.IsRdvConfirmed"));
        optionsSection.Children.Add(confirmedCheckBox);

        var confirmationGrid = new Grid();
        confirmationGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ManyRdvModel.IsNewPatient", converter: inverseBoolConverter));

        var confirmationStack = new StackLayout();

        var canConfirmCheckBox = new CheckBoxLabel();
        canConfirmCheckBox.SetValue(CheckBoxLabel.TextProperty, "Le patient peut confirmer");
        canConfirmCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("ManyRdvModel.CanPatientConfirm"));
        confirmationStack.Children.Add(canConfirmCheckBox);

        var sendMailCheckBox = new CheckBoxLabel();
        sendMailCheckBox.SetValue(CheckBoxLabel.TextProperty, "Envoyer un email");
        sendMailCheckBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("ManyRdvModel.CanPatientConfirm"));
        sendMailCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("ManyRdvModel.SendMail"));
        confirmationStack.Children.Add(sendMailCheckBox);

        var sendSmsCheckBox = new CheckBoxLabel();
        sendSmsCheckBox.SetValue(CheckBoxLabel.TextProperty, "Envoyer un SMS (via MonRdvKiné)");
        sendSmsCheckBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("ManyRdvModel.CanPatientConfirm"));
        sendSmsCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("ManyRdvModel.SendSms"));
        confirmationStack.Children.Add(sendSmsCheckBox);

        confirmationGrid.Children.Add(confirmationStack);
        optionsSection.Children.Add(confirmationGrid);

        var atHomeCheckBox = new CheckBoxLabel();
        atHomeCheckBox.SetValue(CheckBoxLabel.TextProperty, "Séance à domicile");
        atHomeCheckBox.SetBinding(CheckBoxLabel.IsToggledProperty, new Binding("ManyRdvModel.IsAtHome"));
        optionsSection.Children.Add(atHomeCheckBox);

        mainGrid.Children.Add(optionsSection);

        // Appointments
        mainGrid.Children.Add(new SectionTitle { Icon = AwesomeCharV6.CalendarDays, Title = "Rendez-vous" });

        var noAppointmentLabel = new Label { Text = "Aucun créneau sélectionné." };
        noAppointmentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Appointments", converter: (IValueConverter)Resource("EmptyListToVisibleConverter")));
        mainGrid.Children.Add(noAppointmentLabel);

        var appointmentsStack = new StackLayout();
        appointmentsStack.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Appointments"));
        BindableLayout.SetItemTemplate(appointmentsStack, this.CreateAppointmentTemplate());
        mainGrid.Children.Add(appointmentsStack);

        var selectSlotsButton = new Button
        {
            Text = "Sélectionner des créneaux",
            Margin = new Thickness(0d, 30d, 0d, 20d)
        };
        selectSlotsButton.Clicked += this.ValidateButton_OnClicked;
        mainGrid.Children.Add(selectSlotsButton);

        var errorLabel = new Label();
        errorLabel.SetBinding(Label.TextProperty, new Binding("ErrorMessage"));
        var errorColor = new MaterialExtension { Color = MaterialColorEnum.Red };
        errorLabel.TextColor = errorColor.ProvideValue(null);
        errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ErrorMessage", converter: (IValueConverter)Resource("EmptyStringToCollapseConverter")));
        mainGrid.Children.Add(errorLabel);

        var sendButton = new ButtonIcon();
        sendButton.SetValue(ButtonIcon.IconProperty, AwesomeCharV6.Check);
        sendButton.SetValue(ButtonIcon.TitleProperty, "Valider");
        sendButton.Margin = new Thickness(0d, 10d, 0d, 60d);
        sendButton.Tapped += this.SendButton_OnClicked;
        mainGrid.Children.Add(sendButton);

        scrollView.Content = mainGrid;
        this.SetValue(PopupPage.PageContentProperty, scrollView);
    }

    #endregion
}
