/*
 * Shows a list of PopupStep views one at a time inside a popup, swapping them in a shared
 * ScrollView. SetContent must run first, because it builds the optional header and the ScrollView
 * and then shows the first entry of Children. The navigation methods move the _index cursor, and
 * each one goes through SetPopupContent. That method animates the old step out, fades the
 * ScrollView, swaps the content, title and toolbar button, and fades back in. A page-level flag or
 * a per-step flag can turn either fade off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using LannoTix.Core.Views.PagesBase;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;

namespace LannoTix.Core.Views.Utils;

public class ActionPopupStepByStep : ActionPopupPage
{
    private bool _disablePageInAnimation;
    private bool _disablePageOutAnimation;
    private List<PopupStep> _children;
    private const int FadingDuration = 500;
    private ScrollView _scrollView;
    /// <summary>
    /// Position of the current step in Children, changed only after the bound checks in the
    /// navigation methods.
    /// </summary>
    private int _index = 0;
    private PopupStep _currentPopupStep;
    
    public bool DisablePageInAnimation
    {
        get => _disablePageInAnimation;
        set
        {
            if (_disablePageInAnimation == value)
                return;
                
            _disablePageInAnimation = value;
            OnPropertyChanged(nameof (DisablePageInAnimation));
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
            OnPropertyChanged(nameof (DisablePageOutAnimation));
        }
    }
    
    public List<PopupStep> Children {
        get => _children;
        private set
        {
            if (Equals(_children, value))
                return;

            _children = value;
            OnPropertyChanged();
        }
    }

    public ActionPopupStepByStep()
    {
        Children = new List<PopupStep>();
    }
    
    /// <summary>
    /// Throws if Children is empty, because First is used. It is async void, so callers cannot
    /// await the first step appearing.
    /// </summary>
    protected async void SetContent(bool showHeader = true)
    {
        var header = this.GetHeader();
        
        _scrollView = new ScrollView
        {
            Padding = new Thickness(0, 0)
        };
        
        var content = new StackLayout
        {
        };
        
        Content = content;
        
        if (showHeader)
            content.Add(header);
        
        content.Add(_scrollView);

        await SetPopupContent(Children.First());
    }

    /// <summary>
    /// The tracker gets the index before it advances, so leaving step 0 sends "Pup Step 1". With 3
    /// steps and _index at 2, the call returns without tracking.
    /// </summary>
    public async void NavigateToNext()
    {
        if (_index >= Children.Count -1)
        {
            return;
        }

        MobileUnity.Resolve<ITracker>()?.Send("App", "Pup Step " + (_index + 1), null, 0L);
        
        await SetPopupContent(Children[++_index]);
    }

    public async void NavigateToStep(int step)
    {
        if (step > Children.Count -1 || step <0)
        {
            return;
        }

        // _index is updated only once the new content has been shown.
        await SetPopupContent(Children[step]);
        _index = step;

    }

    public async void ReloadStep()
    {
        await SetPopupContent(Children[_index]);
    }

    public async void NavigateToPrevious()
    {
        if (_index <= 0)
        {
            return;
        }

        await SetPopupContent(Children[--_index]);
    }
    
    private async Task SetPopupContent(PopupStep popupStep)
    {
        if (_currentPopupStep != null)
        {
            await _currentPopupStep.AnimateOutAsync();
        }
        
        if(!DisablePageOutAnimation && _currentPopupStep != null && !_currentPopupStep.DisablePageOutAnimation)
            await _scrollView.FadeTo(0, FadingDuration, Easing.CubicOut);

        // The scroll reset is not awaited, so the swap goes on at once and the new step starts at
        // the top.
        _ = _scrollView.ScrollToAsync(0, 0, false);
        
        _currentPopupStep = popupStep;
        
        _scrollView.Content = popupStep.View;
        // A null or empty step title falls back to PopupTitle.
        TitleLabel.Text = string.IsNullOrEmpty(popupStep.Title) ? PopupTitle : popupStep.Title;
        if (popupStep.ToolbarAction is not null)
        {
            SetActionButton(popupStep.ToolbarAction, 10);
        }
        else
        {
            RemoveActionButton();
        }

        // When the page flag or the incoming step's flag disables the fade, opacity is set to 1
        // directly, so a ScrollView faded out earlier still becomes visible.
        if(!DisablePageInAnimation && !_currentPopupStep.DisablePageInAnimation)
            await _scrollView.FadeTo(1, FadingDuration, Easing.CubicOut);
        else
            _scrollView.Opacity = 1;

        // The step's own entry hook runs last, after its view is visible.
        await popupStep.CreateAccountAndAnimateInAsync();
    }
}
