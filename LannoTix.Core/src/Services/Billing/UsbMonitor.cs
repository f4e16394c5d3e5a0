/*
 * Watches PC/SC card readers: Initialize opens one winscard context, lists the readers once into
 * CardReaderInfos, then runs RefreshMonitor at once and every second on a timer. Each poll reads
 * every reader's present state without waiting, compares card presence with the reader's CardType,
 * updates the reader and collects insert or remove events. A single lock guards the context and
 * the reader updates; card events are raised only after it is released.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using LannoTix.Core.Interfaces.Billing.Services;
using LannoTix.Core.Library;
using LannoTix.Core.Models.Billing;
using LannoTix.Core.Models.Billing.USB;
using Mobile.Core.Helpers;

namespace LannoTix.Core.Services.Billing
{
    /// <summary>
    /// Les lecteurs de cartes PC/SC et les insertions et retraits de cartes, relevés chaque seconde.
    /// Une carte insérée est une carte Vitale si la bibliothèque SESAM-Vitale lit son numéro de
    /// série ; sinon elle reste indéfinie (CPS verrouillée) jusqu'à la lecture de la CPS.
    /// </summary>
    internal class UsbMonitor : IUsbMonitor
    {
        private readonly object _lock = new();
        /// <summary>
        /// Zero means no context: Initialize treats a non-zero value as already done, and
        /// RefreshMonitor treats it as ready to poll.
        /// </summary>
        private IntPtr _context;
        private Timer _timer;

        public ConcurrentBag<CardReaderInfo> CardReaderInfos { get; } = new();

        public event EventHandler<CardEventInfo> CardEvent;

        public event EventHandler<MessageEventInfo> MessageEvent;

        public unsafe void Initialize()
        {
            lock (_lock)
            {
                // Returning here also skips creating the timer, so repeated calls never start a
                // second timer.
                if (_context != IntPtr.Zero)
                    return;

                if (WinscardInterop.SCardEstablishContext(new CULong(WinscardInterop.SCARD_SCOPE_USER), IntPtr.Zero, IntPtr.Zero, out _context).Value != WinscardInterop.SCARD_S_SUCCESS)
                {
                    // Cleared so that a later Initialize tries again instead of returning early.
                    _context = IntPtr.Zero;
                    Message("Service PC/SC indisponible.");
                    return;
                }

                CULong length;
                // A null buffer makes this call report only the size of the names list.
                if (WinscardInterop.SCardListReaders(_context, null, null, &length).Value != WinscardInterop.SCARD_S_SUCCESS)
                {
                    Message("Aucun lecteur de cartes.");
                    return;
                }

                var names = new byte[(int)length.Value];
                fixed (byte* p = names)
                {
                    if (WinscardInterop.SCardListReaders(_context, null, p, &length).Value != WinscardInterop.SCARD_S_SUCCESS)
                        return;
                }

                var id = 0;
                // The names form a multi-string, separated and ended by nulls: "A\0B\0\0" gives A
                // and B once the empty entries are dropped.
                foreach (var name in System.Text.Encoding.ASCII.GetString(names).Split('\0', StringSplitOptions.RemoveEmptyEntries))
                {
                    CardReaderInfos.Add(new CardReaderInfo(++id, name));
                    Message($"Lecteur {name} trouvé.");
                }
            }

            // The first poll picks up cards that are already inserted; the timer's first tick
            // comes one second later.
            RefreshMonitor();
            _timer = new Timer(_ => RefreshMonitor(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Compares each reader's card with what the reader shows and raises CardEvent for each
        /// insert or removal.
        /// </summary>
        public unsafe void RefreshMonitor()
        {
            // Events are raised only after the lock is released, so handlers never run under it.
            var events = new List<CardEventInfo>();
            lock (_lock)
            {
                var readers = CardReaderInfos.OrderBy(x => x.Id).ToList();
                if (_context == IntPtr.Zero || readers.Count == 0)
                    return;

                // The finally block frees each unmanaged name copy, even when the status call
                // fails.
                var names = readers.Select(x => Marshal.StringToHGlobalAnsi(x.DeviceName)).ToArray();
                var states = new WinscardInterop.SCARD_READERSTATE[readers.Count];
                try
                {
                    for (var i = 0; i < readers.Count; i++)
                    {
                        states[i].szReader = names[i];
                        // An UNAWARE current state with a zero timeout makes the call return each
                        // reader's present state at once.
                        states[i].dwCurrentState = new CULong(WinscardInterop.SCARD_STATE_UNAWARE);
                    }

                    fixed (WinscardInterop.SCARD_READERSTATE* p = states)
                    {
                        if (WinscardInterop.SCardGetStatusChange(_context, new CULong(0), p, new CULong((uint)states.Length)).Value != WinscardInterop.SCARD_S_SUCCESS)
                            return;
                    }
                }
                finally
                {
                    foreach (var name in names)
                        Marshal.FreeHGlobal(name);
                }

                for (var i = 0; i < readers.Count; i++)
                {
                    var reader = readers[i];
                    var present = (states[i].dwEventState.Value & WinscardInterop.SCARD_STATE_PRESENT) != 0;
                    // Only transitions raise events: a present card on a reader that already has a
                    // type, or an empty reader whose type is None, changes nothing.
                    if (present && reader.CardType == CardType.None)
                    {
                        // The event is built before the reader changes: it keeps the old card.
                        var cardEvent = new CardEventInfo(reader, UsbEventType.CardInserted);
                        // The Vitale service is called under the lock, once per insertion; a
                        // serial number that cannot be read gives Undefined.
                        reader.CardType = MobileUnity.Resolve<IVitaleService>().IsVitaleCard(reader.DeviceName)
                            ? CardType.Vitale
                            : CardType.Undefined;
                        events.Add(cardEvent);
                    }
                    else if (!present && reader.CardType != CardType.None)
                    {
                        var cardEvent = new CardEventInfo(reader, UsbEventType.CardRemoved);
                        // Everything read from the card is cleared, so the next insertion starts
                        // from None without stale practitioner, PS or Vitale data.
                        reader.CodePraticien = null;
                        reader.InfoPS = null;
                        reader.VitaleCard = null;
                        reader.IsUnlocked = false;
                        reader.CardType = CardType.None;
                        events.Add(cardEvent);
                    }
                }
            }

            // Timer ticks run RefreshMonitor on a thread-pool thread, so these handlers may run
            // there too.
            foreach (var cardEvent in events)
                CardEvent?.Invoke(this, cardEvent);
        }

        private void Message(string message) => MessageEvent?.Invoke(this, new MessageEventInfo { Message = message });
    }
}
