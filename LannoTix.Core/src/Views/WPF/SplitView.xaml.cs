/*
 * Hosts a page with a menu area and a right panel, and shows one wrapped view at a time in the
 * panel. SetView builds or reuses a cached view for each type and highlights the chosen menu item.
 * It then swaps the panel's current child for the new view and copies that view's binding context
 * and title to the panel and page. Last, it runs the old view's disappearing hook and then the new
 * view's appearing hook. The page's own appearing and disappearing events are passed on to
 * whichever view is current.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoTix.Core.Views.WPF;
using Mobile.Core.Views.Materials;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace LannoTix.Core.Views.WPF;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SplitView : ContentPage
{
    public static readonly BindableProperty PageMenuProperty = BindableProperty.Create("PageMenu", typeof(View), typeof(SplitView), null, BindingMode.OneWay);

    private IWrappedView? _currentView;

    /// <summary>
    /// Keyed by the full type name, so each view type is built once and the same instance, with its
    /// state, is reused on every later selection.
    /// </summary>
    private readonly Dictionary<string, View> _cacheView = new Dictionary<string, View>();

    private VisualElement? _selectedItem;

    /// <summary>
    /// The background color the selected item had before it was highlighted, restored when another
    /// item is selected.
    /// </summary>
    private Color? _selectedItemColor;

    /// <inheritdoc />
    public View PageMenu
    {
        get
        {
            return (View)this.GetValue(SplitView.PageMenuProperty);
        }
        set
        {
            if (object.Equals(this.PageMenu, value))
                return;
            this.SetValue(SplitView.PageMenuProperty, value);
            this.OnPropertyChanged("PageMenu");
        }
    }

    /// <inheritdoc />
    public SplitView()
    {
        this. InitializeComponent();
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // Puts the menu view into the scroll view whenever PageMenu changes, including when the
        // setter raises the change itself.
        if (propertyName == "PageMenu")
            this.MenuScrollView.Content = this.PageMenu;
    }

    /// <inheritdoc />
    protected  override async void OnAppearing()
    {
        await this.PanelOnAppearing(this._currentView);
        base.OnAppearing();
    }

    /// <inheritdoc />
    protected  override async void OnDisappearing()
    {
        await this.PanelOnDisappearing(this._currentView);
        base.OnDisappearing();
    }

    protected Task SetView<T>(object sender) where T : View, IWrappedView, new()
    {
        return SetView<T>(sender as View);
    }

    protected async Task SetView<T>(View? menuItemToSelect) where T : View, IWrappedView, new()
    {
        string key = typeof(T).ToString();
        T? value;
        View view;
        if (this._cacheView.TryGetValue(key, out view))
        {
            // The cast holds because only a T is ever stored under T's key.
            value = (T)view;
        }
        else
        {
            value = new T();
            this._cacheView.Add(key, value);
        }
        await this.SetView<T>(value, menuItemToSelect);
    }

    protected async Task SetView<T>(T view, View? menuItemToSelect) where T : View, IWrappedView
    {
        this.SetSelectedItem(menuItemToSelect);
        IWrappedView? currentView = this._currentView;
        if (currentView != null)
            this.RightPanel.Children.Remove((View)currentView);
        this.RightPanel.BindingContext = view.BindingContext;
        this.RightPanel.Children.Insert(0, view);
        this._currentView = view;
        Title = _currentView.Title;
        // The old view is notified only after it has left the panel, and the new one only after it
        // is in place and has set the page title.
        await this.PanelOnDisappearing(currentView);
        await this.PanelOnAppearing(_currentView);
    }

    private async Task PanelOnAppearing(IWrappedView? view)
    {
        if (view != null)
        {
            await view.OnAppearing();
        }
    }

    private async Task PanelOnDisappearing(IWrappedView? view)
    {
        if (view != null)
        {
            await view.OnDisappearing();
        }
    }

    /// <summary>
    /// The item is highlighted here; the earlier selection gets its own color back. A null item throws.
    /// </summary>
    private void SetSelectedItem(VisualElement item)
    {
        if (this._selectedItem != item)
        {
            // Example: selecting A with a White background stores White and paints A blue.
            // Selecting B with a Red background then paints A White again and stores Red for B.
            // Selecting the current item again only reapplies blue.
            Color? previousColor = item.BackgroundColor;
            if (this._selectedItem != null)
                this._selectedItem.BackgroundColor = this._selectedItemColor;
            this._selectedItemColor = previousColor;
            this._selectedItem = item;
        }
        item.BackgroundColor = MaterialHelper.EnumToColor(MaterialColorEnum.Blue400);
    }
}
