/*
 * Prepares and sends a patient summary by mail. Initialize builds a PatientReminderModel once,
 * filling it from the physician's parameters and from whether the patient has children. Send then
 * posts that same model through the patient web service.
 */
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;

namespace LannoTix.Core.ViewModels.Patients;

public class PatientMailSummaryViewModel : PageViewModelBase
{
	private PatientReminderModel _patientReminderModel;
	private bool _hasChildren;

	public PatientReminderModel PatientReminderModel
	{
		get => _patientReminderModel;
		set
		{
			if (Equals(_patientReminderModel, value))
			{
				return;
			}

			_patientReminderModel = value;
			RaisePropertyChanged(() => PatientReminderModel);
		}
	}

	public bool HasChildren
	{
		get => _hasChildren;
		set
		{
			if (_hasChildren == value)
			{
				return;
			}

			_hasChildren = value;
			RaisePropertyChanged(() => HasChildren);
		}
	}

	public async Task Initialize(int patientId)
	{
		// Requires UserSettings.Current.PhysicianParameters to be loaded; its values seed the
		// model below.
		var parameters = UserSettings.Current.PhysicianParameters;

		// A model that already exists means initialization already ran, so a second call keeps the
		// user's choices.
		if (PatientReminderModel != null)
		{
			return;
		}

		PatientReminderModel = new PatientReminderModel
		{
			Id = patientId,
			IncludeAssets = true,
			ShowDuration = parameters.ShowDurationInMail,
		};

		// The signature is copied only when the setting is on; otherwise MailSignature stays
		// unset.
		if (parameters.UseMailSignature)
		{
			PatientReminderModel.MailSignature = parameters.MailSignature;
		}

		var restService = MobileUnity.Resolve<PatientRepository>();
		// IncludeChildren starts equal to HasChildren, so a patient without children gets false.
		HasChildren = await restService.HasChildren(patientId);
		PatientReminderModel.IncludeChildren = HasChildren;
	}

	public async Task<bool> Send()
	{
		// Offline, a warning is shown and nothing is sent.
		if (!IsConnected)
		{
			MessageBox.SetMessage(MessageType.Warning, "Connectez vous à internet", false);
			return false;
		}

		try
		{
			IsBusy = true;

			var restService = MobileUnity.Resolve<IPatientWebService>();
			await restService.SendSummary(PatientReminderModel);

			// Returns true only when the service reports success; otherwise SetMessageAndReturn
			// shows the service's error, and IsBusy is cleared in both cases.
			if (restService.IsSuccess)
			{
				return true;
			}

			SetMessageAndReturn(restService);
			return false;
		}
		finally
		{
			IsBusy = false;
		}
	}
}
