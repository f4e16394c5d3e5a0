/*
 * Runs an async click action so that runs never overlap: each click plays a tap animation, then
 * waits on a one-slot semaphore, so later clicks queue behind the running action. In discard mode
 * a lock flag drops clicks that arrive while a run is in progress.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Ui;

namespace LannoTix.Core.Views
{
    public class ButtonLocked : Button
    {
        readonly SemaphoreSlim _buttonSemaphore = new(1);
        Func<Task> _clickAction;
        bool _discard;
        ButtonLock _buttonLock;

        public ButtonLocked()
        {
            Clicked += OnClicked;
        }

        public void SetLockedAction(Func<Task> clickAction)
        {
            ClickAction = clickAction;
        }

        public void SetLockedActionDiscardSpam(Func<Task> clickAction, ButtonLock buttonLock = null)
        {
            // Passing one ButtonLock to several buttons makes them drop each other's clicks, since
            // they all test the same flag.
            _buttonLock = buttonLock ?? new ButtonLock();
            ClickAction = clickAction;
            _discard = true;
        }

        public Func<Task> ClickAction
        {
            get => _clickAction;
            set
            {
                if (Equals(_clickAction, value)) return;
                _clickAction = value;
                OnPropertyChanged();
            }
        }

        async void OnClicked(object sender, EventArgs e)
        {
            // Swaps the flag from 0 to 1. If it was already 1, another click holds it and this one
            // returns before animating.
            if (_discard) { if (Interlocked.CompareExchange(ref _buttonLock.Lock, 1, 0) == 1) return; }
            await AnimationHelper.TapButtonAnimation(sender);
            await _buttonSemaphore.WaitAsync();
            try { if (ClickAction != null) await ClickAction(); }
            finally
            {
                if (_discard) Interlocked.Exchange(ref _buttonLock.Lock, 0);
                _buttonSemaphore.Release();
            }
        }
    }
}
