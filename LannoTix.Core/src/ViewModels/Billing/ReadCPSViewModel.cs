/*
 * Handles reading a CPS card in one reader through the state exposed as CpsState: NoCard,
 * EnterPassword, SelectSituation or CardOk. Card events from the resolved USB monitor for the same
 * device re-run InitializeCps, which chooses the state from the card's type and its cached InfoPS.
 * ReadCPS reads the card on a worker thread with the entered password and caches the result on the
 * card. It then either selects the only situation or asks the user for one. SetSituation accepts
 * only a situation listed on the card.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using LannoTix.Core.Interfaces.Billing.Services;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Billing.USB;
using System.Diagnostics.Contracts;
using static Mobile.Core.Helpers.MobileUnity;

namespace LannoTix.Core.ViewModels.Billing
{
	class ReadCPSViewModel : ViewModelBase
	{
		protected IUsbMonitor UsbMonitor { get; }

		public CardReaderInfo Card { get; }

		private InfoPS? infoPS;

		public InfoPS? InfoPS { get => infoPS; set { if (Equals(infoPS, value)) return; infoPS = value; RaisePropertyChanged(nameof(InfoPS)); } }
		private List<SituationPS>? situations;

		public List<SituationPS>? Situations { get => situations; set { if (Equals(situations, value)) return; situations = value; RaisePropertyChanged(nameof(Situations)); } }

		public ReadCPSViewModel()
		{
			UsbMonitor = Resolve<IUsbMonitor>();
			UsbMonitor.CardEvent += async (s, e) => await CardEvent(e);
		}


		public ReadCPSViewModel(CardReaderInfo card)
		{
			Card = card;
			UsbMonitor = Resolve<IUsbMonitor>();
			UsbMonitor.CardEvent += async (s, e) => await CardEvent(e);
		}

		private string password;

		public string? Password { get => password; set { if (string.Equals(password, value, StringComparison.Ordinal)) return; password = value; RaisePropertyChanged(nameof(Password)); } }

		private ReadCpsState cpsState;

		public ReadCpsState CpsState
		{
			get => cpsState;
			private set
			{
				if (cpsState == value) return;
				cpsState = value;

				RaisePropertyChanged(nameof(CpsState));
			}
		}


		protected virtual Task CardEvent(CardEventInfo e)
		{
			// Events from other readers are ignored.
			if (e.DeviceName == Card.DeviceName)
			{
				// The view is reinitialized only when the reader held a CPS before, or when the
				// old or new card type is undefined. Other type changes leave the state as it is.
				if ((e.OldCardType == CardType.CPS || e.OldCardType == CardType.Undefined || e.CardReaderInfo?.CardType == CardType.Undefined))
					return InitializeCps();
			}

			return Task.CompletedTask;
		}
		public Task InitializeCps()
		{
			// When there is no card, or the card has a known type other than CPS, the state
			// becomes NoCard.
			if (Card == null || Card.CardType != CardType.CPS && Card.CardType != CardType.Undefined)
			{
				//Set State NoCard
				//Le raisePropertyChanged sur CpsState vérifie la valeur de la variable
				SetCpsState(ReadCpsState.NoCard);
				return Task.CompletedTask;
			}

			// A card of undefined type, or one not yet read, needs the password. Any earlier entry
			// is cleared first.
			if (Card.CardType == CardType.Undefined || Card.InfoPS == null)
			{
				//Demander le mot de passe
				Password = null;
				SetCpsState(ReadCpsState.EnterPassword);
				return Task.CompletedTask;
			}

			if (Card.CardType == CardType.CPS)
			{
				//Si la situation n'est pas encore renseignée ou si il a plus d'une situation'
				if (Card.InfoPS.SelectedSituationPS == null || Card.InfoPS.SituationsPS.Count > 1)
				{
					Situations = Card.InfoPS.SituationsPS;
					SetCpsState(ReadCpsState.SelectSituation);
					return Task.CompletedTask;
				}

			}

			// Reached for a read CPS card with exactly one situation that is already selected.
			SetCpsState(ReadCpsState.CardOk);

			return Task.CompletedTask;
		}

		public virtual Task<bool> ReadCPS()
		{
			return ReadCPS(Card);
		}

		public virtual bool SetSituation(SituationPS situationPs)
		{
			return SetSituation(Card, situationPs);
		}

		protected bool SetSituation(CardReaderInfo card, SituationPS situationPs)
		{
			//Check if PS is a real Situation
			if (card.InfoPS == null || card.InfoPS.SituationsPS.All(x => x.IdentificationFacturation != situationPs.IdentificationFacturation))
				return false;

			card.SetSituationPS(situationPs);
			SetCpsState(ReadCpsState.CardOk);

			return true;
		}

		protected async Task<bool> ReadCPS(CardReaderInfo card)
		{
			try
			{
				IsBusy = true;

				SetCpsState(ReadCpsState.EnterPassword);
				BusyMessage = "Lecture de la CPS en cours...";

				// The card read blocks, so it runs on a worker thread. Each change to bound
				// properties is sent back to the main thread.
				return await Task.Run(() =>
				{
					var vitaleService = Resolve<IVitaleService>();
					if (vitaleService.TryReadPSCard(Password, card.DeviceName, out InfoPS? ips))
					{
						App.InvokeInMainThread(() =>
						{
							InfoPS = ips;
							// The card keeps the password and the read data, so a later
							// InitializeCps can skip the password prompt.
							card.SetInfoPS(Password, ips);
							Situations = ips.SituationsPS;
							Password = null;
						});
						// A single situation is selected automatically. A null or longer list
						// leads to SelectSituation and a false result.
						if (ips.SituationsPS?.Count == 1)
						{
							ips.SelectedSituationPS = ips.SituationsPS.First();
							App.InvokeInMainThread(() => card.SetSituationPS(ips.SelectedSituationPS));
							SetCpsState(ReadCpsState.CardOk);
							return true;
						}
						SetCpsState(ReadCpsState.SelectSituation);
						return false;
					}
					//Send error message and reset Password. 
					App.InvokeInMainThread(() =>
					{
						Password = null;
						// The error text shows the diagnostic, a blank line, then the suggested
						// solution.
						ErrorMessage = vitaleService.ErrorCode.Diagnostic + "\n\n" + vitaleService.ErrorCode.Solution;
					});
					return false;
				});
			}
			finally
			{
				// The busy flag is cleared even when the read throws.
				IsBusy = false;
			}
		}

		public void SetCpsState(ReadCpsState state)
		{
			// CpsState has a private setter, so this is the way to change it. The assignment runs
			// later on the main thread, not before this method returns.
			App.InvokeInMainThread(() => CpsState = state);
		}
	}
}
