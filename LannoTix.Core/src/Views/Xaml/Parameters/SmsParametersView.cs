using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.ViewModels.Parameters;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;
using CheckBox = LannoTix.Core.Views.UserControls.CheckBox;

namespace LannoTix.Core.Views.Xaml.Parameters;

public partial class SmsParametersView : ScrollView, IWrappedView
{
	private CheckBoxLabel SmsReminderCheckBox;
	private ContentPageBase _parentPage;

	public SmsParametersView()
	{
        this.InitializeComponent();
		SmsReminderCheckBox.Text = "Configurer le texte du sms de rappel";
	}

	private SmsParametersViewModel ViewModel => (SmsParametersViewModel)BindingContext;

	public string Title => "Paramètres SMS";

	public ContentPageBase ParentPage
	{
		get => _parentPage;
		set
		{
			if (Equals(_parentPage, value))
				return;
			_parentPage = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Construit la correspondance SIM par praticien partageant son compte.
	/// </summary>
	public Task OnAppearing()
	{
		return ViewModel.Initialize();
	}

	/// <summary>
	/// Enregistre les SIM choisies par praticien, puis renvoie le jeton push, qui porte les
	/// réglages des rappels (activation, rappels du cabinet, période).
	/// </summary>
	public async Task OnDisappearing()
	{
		ViewModel.SaveSettings();
		await ViewModel.Send();
	}

	private async void ReminderHelpButton_OnClicked(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		await ParentPage.DisplayAlert("Rappels SMS automatiques",
			"Les SMS de rappel sont envoyés depuis ce téléphone aux patients des rendez-vous de la période choisie, sans ouvrir l'application. Le téléphone doit rester allumé et l'application doit pouvoir envoyer des SMS.",
			"OK");
	}

	/// <summary>
	/// Le rappel automatique n'est enregistré qu'une fois les autorisations accordées (il est
	/// décoché sinon) ; le serveur reçoit ensuite les réglages.
	/// </summary>
	private async void Switch_OnToggled(object sender, ToggledEventArgs e)
	{
		await ViewModel.ActivateAutomaticReminders(ViewModel.IsAutoSmsReminderActivated);
		await ViewModel.Send();
	}

	private sealed partial class SimMappingTemplate
	{
		internal object LoadDataTemplate()
		{
			var grid = new Grid();
			// The name takes whatever width the two Auto switch columns leave.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var nameLabel = new Label();
			Grid.SetColumn(nameLabel, 0);
			// Binding paths are plain strings, so renaming FullName, Sim1, Sim2 or HasManySim
			// breaks them without a compile error.
			nameLabel.SetBinding(Label.TextProperty, "FullName");
			grid.Children.Add(nameLabel);

			var sim1CheckBox = new CheckBox();
			Grid.SetColumn(sim1CheckBox, 1);
			sim1CheckBox.SetBinding(CheckBox.IsToggledProperty, "Sim1");
			grid.Children.Add(sim1CheckBox);

			var sim2CheckBox = new CheckBox();
			Grid.SetColumn(sim2CheckBox, 2);
			sim2CheckBox.SetBinding(CheckBox.IsToggledProperty, "Sim2");
			// Hidden on single-SIM devices, so its Auto column collapses and only the first switch
			// remains.
			sim2CheckBox.SetBinding(VisualElement.IsVisibleProperty, "HasManySim");
			grid.Children.Add(sim2CheckBox);

			return grid;
		}
	}
}
