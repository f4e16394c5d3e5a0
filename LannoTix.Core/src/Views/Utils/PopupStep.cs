/*
 * Holds what one step of ActionPopupStepByStep shows: the view, an optional title and toolbar
 * button, and flags that turn off its fade in or fade out. Each setter raises a change
 * notification only when the value differs.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.Utils;

public class PopupStep : View
{
    private Button _toolbarAction;
    private View _view;
    private string _title;
    private bool _disablePageInAnimation;
    private bool _disablePageOutAnimation;

    public Button ToolbarAction
    {
        get => _toolbarAction;
        set
        {
            if (Equals(_toolbarAction, value))
                return;

            _toolbarAction = value;
            OnPropertyChanged();
        }
    }

    public View View
    {
        get => _view;
        set
        {
            if (Equals(_view, value))
                return;

            _view = value;
            OnPropertyChanged();
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value))
                return;

            _title = value;
            OnPropertyChanged();
        }
    }

    public bool DisablePageInAnimation
    {
        get => _disablePageInAnimation;
        set
        {
            if (_disablePageInAnimation == value)
                return;

            _disablePageInAnimation = value;
            OnPropertyChanged();
        }
    }

    public bool DisablePageOutAnimation
    {
        get => _disablePageOutAnimation;
        set
        {
            if (_disablePageOutAnimation == value)
                return;

            _disablePageOutAnimation = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Awaited after the step's view has faded in. The base does nothing and returns a completed
    /// task, so subclasses override it for their own work.
    /// </summary>
    public virtual Task CreateAccountAndAnimateInAsync()
    {
        return Task.FromResult<object>(null);
    }

    /// <summary>
    /// Awaited before the popup fades this step out and replaces it. It completes at once unless
    /// overridden.
    /// </summary>
    public virtual Task AnimateOutAsync()
    {
        return Task.FromResult<object>(null);
    }
}
