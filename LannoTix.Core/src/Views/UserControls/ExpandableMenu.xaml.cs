/*
 * Shows a menu that opens and closes with an animation, with its items placed on a grid of 80-unit
 * cells. Setting Items rebuilds the panel: it makes one tappable view per item and works out the
 * open panel size from the largest Left and Top. Open and Close pass a value between 0 and 1 to
 * PositionFromAnimation, which scales the panel size, the overlay opacity and each item's offset.
 * Close clears the open flag and the layout only when its animation ends. Tapping an item closes
 * the menu and then awaits that item's action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Local;


namespace LannoTix.Core.Views.UserControls;

public partial class ExpandableMenu : ContentView
{
    const string LogoResource = "squares.png";
    const double OverlayOpacity = 1;
    private readonly Easing _easing = Easing.SpringOut;
    /// <summary>
    /// Each item is kept with its view, so PositionFromAnimation can read the item's Left and Top
    /// when it sets that view's margin.
    /// </summary>
    private readonly List<Tuple<ExpandableMenuItem, View>> _elements = [];
    private bool _isOpen;
    private double _maxHeight;

    private double _maxWidth;

    private IEnumerable<ExpandableMenuItem> _items;
    private const int ItemSize = 80;

    /// <summary>
    /// Static, so the counter is shared by every menu instance, and each Open or Close call gets a
    /// new animation name.
    /// </summary>
    private static int _animationCount;

    private const uint TransitionDuration = 250;
    private const uint Rate = 32;

    public ExpandableMenu()
    {
        InitializeComponent();
        MoreActionImage.Source = LocalImageSource.FromFile(LogoResource);
    }

    public IEnumerable<ExpandableMenuItem> Items
    {
        get => _items;
        set
        {
            // Assigning the same collection again does not rebuild the panel.
            if (Equals(_items, value))
                return;
            _items = value;
            OnPropertyChanged();
            RefreshPanel();
        }
    }

    private void RefreshPanel()
    {
        ButtonPanel.Children.Clear();
        _elements.Clear();

        // With no items, the panel stays empty and the old max sizes are kept.
        if (Items == null || !Items.Any())
            return;

        var maxItemTop = 0;
        var maxItemLeft = 0;

        foreach (var item in Items)
        {
            var button = new ExpandableMenuItemView(item, this)
            {
                HeightRequest = ItemSize,
                WidthRequest = ItemSize,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };


            if (item.Top > maxItemTop) maxItemTop = item.Top;
            if (item.Left > maxItemLeft) maxItemLeft = item.Left;

            ButtonPanel.Add(button);
            _elements.Add(new Tuple<ExpandableMenuItem, View>(item, button));
        }

        // Example: a largest Left of 2 gives a width of 80*3 = 240.
        _maxWidth = ItemSize * (maxItemLeft + 1);
        // The height always covers at least two rows, so a largest Top of 0 still gives 80*2 =
        // 160.
        _maxHeight = ItemSize * (Math.Max(maxItemTop, 1) + 1);
    }

    /// <summary>
    /// Opens the menu after 300 ms and closes it again 1300 ms later.
    /// </summary>
    public async Task Wiz()
    {
        await Task.Delay(300);
        Open();
        await Task.Delay(1300);
        Close();
    }

    public void Toggle()
    {
        // _isOpen stays true until a Close animation finishes, so a toggle during closing calls
        // Close again.
        if (_isOpen)
            Close();
        else
            Open();
    }

    private void Open()
    {
        // Records the first open in user settings and saves only on that first change.
        if (!UserSettings.Current.HasAnimatedPatientMenuButton)
        {
            UserSettings.Current.HasAnimatedPatientMenuButton = true;
            UserSettings.Current.Save();
        }

        _animationCount++;
        _isOpen = true;

        // The control is stretched before animating, so the overlay fills the space while the menu
        // is open.
        SetGridLayoutOption(LayoutOptions.FillAndExpand);

        try
        {
            this.Animate("Animation" + _animationCount, PositionFromAnimation, 0, OverlayOpacity, Rate, TransitionDuration,
                _easing);
        }
        catch (Exception)
        {
            // If the animation cannot start, the fully open state is applied at once.
            PositionFromAnimation(1);
        }
    }

    private void SetGridLayoutOption(LayoutOptions layoutOption)
    {
        ContentGrid.HorizontalOptions = layoutOption;
        ContentGrid.VerticalOptions = layoutOption;
        HorizontalOptions = layoutOption;
        VerticalOptions = layoutOption;
    }

    private void Close()
    {
        _animationCount++;
        try
        {
            this.Animate("Animation" + _animationCount, PositionFromAnimation, 1, 0, Rate, TransitionDuration, _easing,
                (_, _) =>
                {
                    // The control shrinks back to End only after the items have reached their
                    // closed positions.
                    _isOpen = false;
                    SetGridLayoutOption(LayoutOptions.End);
                });
        }
        catch (Exception)
        {
            // Fallback: the closed state is applied at once, without animating.
            PositionFromAnimation(0);
            _isOpen = false;
            SetGridLayoutOption(LayoutOptions.End);
        }
    }

    /// <summary>
    /// x runs from 0 (closed) to 1 (open). The panel, overlay and item offsets all scale with it in
    /// a straight line.
    /// </summary>
    private void PositionFromAnimation(double x)
    {
        MenuPanel.HeightRequest = x * _maxHeight;
        MenuPanel.WidthRequest = x * _maxWidth;
        OverLay.Opacity = x * OverlayOpacity;

        // Example: at x = 0.5 the margin is 40, so an item with Left 2 and Top 1 is offset by (80,
        // 40).
        var margin = x * ItemSize;

        foreach (var element in _elements)
        {
            var menuItem = element.Item1;
            element.Item2.Margin = new Thickness(margin * menuItem.Left, margin * menuItem.Top, 0, 0);
        }
    }

    private void BackgroundGridClose_OnTapped(object sender, EventArgs e)
    {
        Close();
    }

    private async void ToggleMenu_OnTapped(object sender, EventArgs e)
    {
        // The tap animation finishes before the menu toggles.
        await AnimationHelper.TapButtonAnimation(MoreMenuButton);
        Toggle();
    }


    private class ExpandableMenuItemView : Grid
    {
        public ExpandableMenuItemView(ExpandableMenuItem menuItem, ExpandableMenu menu)
        {
            // The icon row (50) and the text row (15) fit inside the 80-unit item cell. The icon
            // goes in row 0 and the text in row 1.
            RowDefinitions.Add(new RowDefinition { Height = 50 });
            RowDefinitions.Add(new RowDefinition { Height = 15 });

            var label = new Label
            {
                Text = menuItem.Text,
                FontSize = 10,
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            this.Add(label, 0, 1);

            var awesomeLabel = new AwesomeLabelV6
            {
                Icon = menuItem.Icon,
                FontSize = 30,
                TextColor = Colors.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Add(awesomeLabel);

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += async (o, e) =>
            {
                // The menu starts closing before the item's action runs.
                menu.Close();
                await menuItem.ActionAsync.Invoke();
            };
            GestureRecognizers.Add(tapGesture);
        }
    }
}
