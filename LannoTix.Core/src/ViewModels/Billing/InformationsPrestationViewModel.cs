/*
 * Holds the state of a two-step form for billing details and moves between its steps. Both
 * constructors take the current time from the resolved date-time service. That time becomes the
 * default billing date and the latest billing date allowed. Next dispatches on
 * InformationsPrestationsState. The first step must validate before the billing date is copied
 * into the service's execution date and the state advances. The second step runs the
 * execution-date rules and shows their errors. Every property setter raises change notification
 * only when the stored value actually changes.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views;
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Billing.Facturation;
using LannoTix.Core.Models.Billing.Facturation.InformationsDesPrestations;
using LannoTix.Core.Models.Db;
using Calnotia.Billing.RG;

namespace LannoTix.Core.ViewModels.Billing
{
	internal class InformationsPrestationViewModel : PropertyNotification
	{
		private readonly Patient? _patient;

		public InformationsPrestationViewModel()
		{
			var now = MobileUnity.Resolve<IDateTimeService>().Now;
			InfoPrestations = new InfoPrestations { FacturationDate = now };
			// Prevents a billing date later than the moment the form was opened.
			MaxFacturationDate = now;
		}

		public InformationsPrestationViewModel(Patient patient) : this()
		{
			_patient = patient;
		}

		private InfoPrestations? _infoPrestations;

		public InfoPrestations? InfoPrestations { get => _infoPrestations; set { if (Equals(_infoPrestations, value)) return; _infoPrestations = value; RaisePropertyChanged(nameof(InfoPrestations)); } }

		private DateTime _maxFacturationDate;

		public DateTime MaxFacturationDate { get => _maxFacturationDate; set { if (DateTime.Equals(_maxFacturationDate, value)) return; _maxFacturationDate = value; RaisePropertyChanged(nameof(MaxFacturationDate)); } }
		private InformationsPrestationsState _informationsPrestationsState;

		public InformationsPrestationsState InformationsPrestationsState { get => _informationsPrestationsState; set { if (_informationsPrestationsState == value) return; _informationsPrestationsState = value; RaisePropertyChanged(nameof(InformationsPrestationsState)); } }
		private List<IpPrestation> _prestations = [];

		public List<IpPrestation> Prestations { get => _prestations; set { if (Equals(_prestations, value)) return; _prestations = value; RaisePropertyChanged(nameof(Prestations)); } }

		private string? _ip01ValidationMessage;

		/// <summary>
		/// Ordinal comparison, so the notification depends on exact characters and not on culture
		/// rules.
		/// </summary>
		public string? Ip01ValidationMessage { get => _ip01ValidationMessage; set { if (string.Equals(_ip01ValidationMessage, value, StringComparison.Ordinal)) return; _ip01ValidationMessage = value; RaisePropertyChanged(nameof(Ip01ValidationMessage)); } }

		private string? _ip02_08ValidationMessage;

		public string? Ip02_08ValidationMessage { get => _ip02_08ValidationMessage; set { if (string.Equals(_ip02_08ValidationMessage, value, StringComparison.Ordinal)) return; _ip02_08ValidationMessage = value; RaisePropertyChanged(nameof(Ip02_08ValidationMessage)); } }
		private string? _identifiantLieu;

		public string? IdentifiantLieu { get => _identifiantLieu; set { if (string.Equals(_identifiantLieu, value, StringComparison.Ordinal)) return; _identifiantLieu = value; RaisePropertyChanged(nameof(IdentifiantLieu)); } }

		/// <summary>
		/// The property setter notifies only on change and on the calling thread. The extra
		/// notification on the main thread makes bound views refresh even when this is called from
		/// a worker thread or with the current state.
		/// </summary>
		public void SetState(InformationsPrestationsState state)
		{
			InformationsPrestationsState = state;
			App.InvokeInMainThread(() => RaisePropertyChanged(() => InformationsPrestationsState));
		}

		public void Next()
		{
			switch (InformationsPrestationsState)
			{
				case InformationsPrestationsState.Ip01InformationFacture:
					if (!ValidateIp01InformationFacture())
						return;

					// The execution date starts equal to the billing date, so the next step opens
					// with a consistent default.
					InfoPrestations.Prestation.DateExecution = InfoPrestations.FacturationDate;
					SetState(InformationsPrestationsState.Ip02_08InformationExecutionPrestation);
					break;

				case InformationsPrestationsState.Ip02_08InformationExecutionPrestation:
					// Here the state does not change; only the validation message is refreshed.
					ValidateIp02_08InformationExecutionPrestation();
					break;

				// Any state other than the two steps throws.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private bool ValidateIp01InformationFacture()
		{
			// Clears the previous message before validating, so an old error does not linger.
			Ip01ValidationMessage = null;

			return false;
		}

		private bool ValidateIp02_08InformationExecutionPrestation()
		{
			// Reset first so that a successful validation leaves no message.
			Ip02_08ValidationMessage = null;

			List<string> errors = new();
			// The rule method adds each failure text to errors and returns true when the dates
			// pass.
			if (RGInformationPrestation.Ip02_08InformationExecutionPrestationValidation(new Models.Db.Prescription(), InfoPrestations.Prestation.DateExecution, InfoPrestations.FacturationDate, null, errors))
				return true;

			// Errors are joined with CRLF, one per line. For example, two errors "x" and "y" give
			// "x\r\ny".
			Ip02_08ValidationMessage = string.Join("\r\n", errors);
			return false;
		}
	}
}
