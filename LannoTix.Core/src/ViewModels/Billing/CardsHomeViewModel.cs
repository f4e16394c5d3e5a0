/*
 * Keeps an observable list of card readers in step with the USB monitor and reports card events as
 * messages. The constructor resolves the monitor, subscribes to its card and message events,
 * initializes it, then fills Cards once. Each card event writes a message and then schedules
 * UpdateCardsList on the main thread.
 */
using System.Collections.ObjectModel;
using LannoTix.Core.Interfaces.Billing.Services;
using LannoTix.Core.Models.Billing.USB;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Helpers;
using LannoTix.Core.Models.Billing;

namespace LannoTix.Core.ViewModels.Billing
{
	partial class CardsHomeViewModel : ObservableObject
	{
		private readonly IUsbMonitor _usbMonitor;

		public bool HasCPS => Cards?.Any(x => x.CardType == CardType.CPS) == true;


		public ObservableCollection<string> Messages { get; } = new();

		private string? _lastMessage;
		public string? LastMessage
		{
			get => _lastMessage;
			set
			{
				// Assigning the same text again raises no change notification.
				if (string.Equals(_lastMessage, value)) return;
				_lastMessage = value;
				OnPropertyChanged(nameof(LastMessage));
			}
		}

		public ObservableCollection<CardReaderInfo> Cards { get; } = [];

		public CardsHomeViewModel()
		{
			_usbMonitor = MobileUnity.Resolve<IUsbMonitor>();
			_usbMonitor.CardEvent += UsbMonitorOnCardEvent;
			_usbMonitor.MessageEvent += (sender, info) => Messages.Add(info.Message);
			_usbMonitor.Initialize();
			UpdateCardsList();
		}

		private void UsbMonitorOnCardEvent(object? sender, CardEventInfo e)
		{
			switch (e.Type)
			{
				case UsbEventType.Unknown:
					WriteMessage("Événement inconnu.");
					break;

				case UsbEventType.CardInserted:
					WriteMessage("Carte insérée.");
					break;

				case UsbEventType.CardRemoved:
					WriteMessage("Carte retirée.");
					break;

				default:
					// An unlisted event type throws before the list refresh below is scheduled.
					throw new ArgumentOutOfRangeException();
			}

			App.InvokeInMainThread(UpdateCardsList);
		}

		/// <summary>
		/// Cards are compared by Id only, so items still reported keep their object identity. For
		/// example, with Cards holding A and B and the monitor reporting B and C, A is removed, C
		/// is added and B stays untouched.
		/// </summary>
		private void UpdateCardsList()
		{
			//Supprimer les cartes qui ne sont plus dans la liste CardReaderInfos
			Cards.Where(x => _usbMonitor.CardReaderInfos.All(y => y.Id != x.Id)).ToList().ForEach(x => Cards.Remove(x));
			//Ajouter les cartes qui ne sont pas déjà dans la liste des cartes
			_usbMonitor.CardReaderInfos.Where(x => Cards.All(y => y.Id != x.Id)).ToList().ForEach(Cards.Add);
			// The counter is post-incremented, so the first refresh shows 0 and each later refresh
			// shows a value one higher.
			LastMessage = $"{Cards.Count} cartes {i++}";
		}

		private int i;

		/// <summary>
		/// The toolkit generates a command from this method so the view can bind to it.
		/// </summary>
		[RelayCommand]
		public void RefreshPcscMonitor()
		{
			_usbMonitor.RefreshMonitor();
		}

		/// <summary>
		/// Both the displayed text and the history change on the main thread, because card events
		/// can arrive from another thread.
		/// </summary>
		private void WriteMessage(string message) => App.InvokeInMainThread(() =>
		{
			LastMessage = message;
			Messages.Add(message);
		});
	}
}
