/*
 * Hosts a ListView built in code inside the XAML grid and exposes bindable properties that either
 * reach that list through bindings (Title, ItemSource) or are copied onto it in OnPropertyChanged
 * (the pull-to-refresh settings). The inner list uses this control as its BindingContext, so its
 * header text, header visibility and list visibility follow Title and ItemSource. Paging runs
 * through an IUpdatableList: each ItemsUpdated caches its Count and Trigger item, and when that
 * trigger item appears under the right conditions, LoadMoreItems fires once. Tap and selection
 * events from the inner list are raised again from this control.
 */
namespace LannoTix.Core.Views.UserControls
{
    using System;
    using System.Collections;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using System.Windows.Input;
    using LannoTix.Core.Interfaces;
    using Views.Utils;
    using Converters;


    public partial class CustomList : ContentView
    {
        /// <summary>
        /// Backing field for InnerListView; the constructor sets it to the same instance as
        /// _listView, so it is non-null after construction.
        /// </summary>
        private ListView? _innerListView;
        public delegate void LoadMoreItemsHandler();
        /// <summary>
        /// Item whose appearance fires LoadMoreItems; cleared after firing so that item cannot fire
        /// again until ItemsUpdated supplies a new Trigger.
        /// </summary>
        private object? _itemTrigger;
        IUpdatableList? _updatableListViewModel;
        /// <summary>
        /// Count captured at the last ItemsUpdated; paging only starts once it exceeds
        /// TriggerCount.
        /// </summary>
        private int _count;
        public static readonly BindableProperty IsPullToRefreshEnabledProperty =
            BindableProperty.Create("IsPullToRefreshEnabled", typeof(bool), typeof(CustomList), false,
                BindingMode.TwoWay);

        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create("IsRefreshing", typeof(bool),
            typeof(CustomList), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create("RefreshCommand", typeof(ICommand), typeof(CustomList), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create("ItemSource", typeof(IEnumerable), typeof(CustomList), null, BindingMode.TwoWay);
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create("Message", typeof(string), typeof(CustomList), string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string),
            typeof(CustomList), string.Empty, BindingMode.TwoWay, propertyChanged: TitlePropertyChanged);

        public static readonly BindableProperty UpdatableListProperty =
            BindableProperty.Create("UpdatableList", typeof(IUpdatableList), typeof(CustomList), null,
                BindingMode.TwoWay, propertyChanged: UpdatableListPropertyChanged);


        /// <summary>
        /// A value that is not an IUpdatableList arrives as null, which detaches the current list
        /// without attaching a new one.
        /// </summary>
        private static void UpdatableListPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CustomList)?.SetUpdatableList(newValue as IUpdatableList);
        }

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CustomList)?.SetTitle(newValue as string);
        }

        private readonly ListView _listView;

        public event EventHandler<ItemTappedEventArgs>? ItemTapped;
               public event EventHandler<SelectedItemChangedEventArgs>? ItemSelected;        public event LoadMoreItemsHandler? LoadMoreItems;

        /// <summary>
        /// Only a null or empty title does anything here: it removes the header and its template. A
        /// non-empty title leaves the header as it is, and the header label reads Title through its
        /// own binding.
        /// </summary>
        private void SetTitle(string? title)
        {
            if (string.IsNullOrEmpty(title))
            {
                InnerListView.Header = null;
                InnerListView.HeaderTemplate = null;
            }
        }


        /// <summary>
        /// The old list is unsubscribed first so its later events no longer overwrite _count and
        /// _itemTrigger. The handler then runs once to take an immediate snapshot. If list is null,
        /// the handler returns early and the old values stay, but InnerListView_OnItemAppearing
        /// ignores them because it also returns on a null list.
        /// </summary>
        private void SetUpdatableList(IUpdatableList? list)
        {
            if (_updatableListViewModel != null)
            {
                _updatableListViewModel.ItemsUpdated -= UpdatableListViewModelOnItemsUpdated;
            }

            _updatableListViewModel = list;

            UpdatableListViewModelOnItemsUpdated();

            if (_updatableListViewModel != null)
            {
                _updatableListViewModel.ItemsUpdated += UpdatableListViewModelOnItemsUpdated;
            }
        }

        /// <summary>
        /// InitializeComponent must run first because ContentGrid, used below, comes from the XAML.
        /// </summary>
        public CustomList()
        {
            InitializeComponent();

#pragma warning disable CS0618 // Type or member is obsolete
            // iOS gets the default caching strategy; every other platform uses RecycleElement.
            _listView = Microsoft.Maui.Controls.Device.RuntimePlatform == Microsoft.Maui.Controls.Device.iOS ? new ListView() : new ListView(ListViewCachingStrategy.RecycleElement);
#pragma warning restore CS0618 // Type or member is obsolete
            // With the control as BindingContext, the name-based bindings below resolve against
            // this control's own bindable properties.
            _listView.BindingContext = this;
            _listView.SetBinding(ListView.HeaderProperty, nameof(Title));
            _listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(ItemSource));
            _listView.SetBinding(IsVisibleProperty, nameof(ItemSource), converter: new EmptyListToCollapseConverter());
            _listView.VerticalOptions = LayoutOptions.FillAndExpand;
            _listView.BackgroundColor = Colors.Transparent;
            _listView.HasUnevenRows = true;
            _listView.SeparatorVisibility = SeparatorVisibility.None;
            _listView.ItemAppearing += InnerListView_OnItemAppearing;

            var headerTitle = new TitleLabel() { Margin = new Thickness(0, 10), HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment=TextAlignment.Center};
            headerTitle.SetBinding(IsVisibleProperty, nameof(Title), converter: new EmptyStringToCollapseConverter());
            headerTitle.SetBinding(Label.TextProperty, nameof(Title));
            _listView.Header = new StackLayout()
            {
                Children = { headerTitle }, 
                HorizontalOptions = LayoutOptions.Center
            };
            

            // Index 1 places the list after the grid's first child. The grid must already hold at
            // least one child, or Insert throws.
            ContentGrid.Children.Insert(1, _listView);

            // The inner list is passed on as the sender, not this control.
            _listView.ItemTapped += (sender, args) => ItemTapped?.Invoke(sender, args);
            _listView.ItemSelected += (sender, args) => ItemSelected?.Invoke(sender, args);

            InnerListView = _listView;
        }

        /// <summary>
        /// The three refresh properties have no binding to the inner list. They are copied across
        /// here whenever a change notification with their name arrives. All other names go straight
        /// to the base implementation.
        /// </summary>
        protected override void OnPropertyChanged(string? propertyName = null)
        {
            switch (propertyName)
            {
                case nameof(IsPullToRefreshEnabled):
                    {
                        _listView.IsPullToRefreshEnabled = IsPullToRefreshEnabled;
                        break;
                    }
                case nameof(IsRefreshing):
                    {
                        _listView.IsRefreshing = IsRefreshing;
                        break;
                    }
                case nameof(RefreshCommand):
                    {
                        _listView.RefreshCommand = RefreshCommand;
                        break;
                    }
            }

            base.OnPropertyChanged(propertyName);
        }

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set
            {
                // Equal values return early, so no notification is raised.
                if (IsPullToRefreshEnabled == value)
                    return;

                SetValue(IsPullToRefreshEnabledProperty, value);
                OnPropertyChanged(nameof(IsPullToRefreshEnabled));
            }
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set
            {
                if (IsRefreshing == value)
                    return;

                SetValue(IsRefreshingProperty, value);
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set
            {
                if (Equals(RefreshCommand, value))
                    return;

                SetValue(RefreshCommandProperty, value);
                OnPropertyChanged(nameof(RefreshCommand));
            }
        }

        public IEnumerable ItemSource
        {
            get => (IEnumerable)GetValue(ItemSourceProperty);
            set
            {
                if (Equals(ItemSource, value))
                    return;

                SetValue(ItemSourceProperty, value);
                OnPropertyChanged(nameof(ItemSource));
            }
        }
        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set
            {
                if (string.Equals(Message, value, StringComparison.Ordinal))
                    return;

                SetValue(MessageProperty, value);
                OnPropertyChanged(nameof(Message));
            }
        }
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set
            {
                if (string.Equals(Title, value, StringComparison.Ordinal))
                    return;

                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }

        public IUpdatableList? UpdatableList
        {
            get => (IUpdatableList?)GetValue(UpdatableListProperty);
            set
            {
                if (Equals(UpdatableList, value))
                    return;

                SetValue(UpdatableListProperty, value);
                OnPropertyChanged(nameof(UpdatableList));
            }
        }

        /// <summary>
        /// The getter uses the null-forgiving operator and relies on the constructor having
        /// assigned the list.
        /// </summary>
        public ListView InnerListView
        {
            get => _innerListView!;
            private set
            {
                if (Equals(_innerListView, value))
                    return;

                _innerListView = value;
                OnPropertyChanged(nameof(InnerListView));
            }
        }

        /// <summary>
        /// Not a bindable property; it reads and writes the inner list's template directly.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => _listView.ItemTemplate;
            set
            {
                if (Equals(ItemTemplate, value))
                    return;

                _listView.ItemTemplate = value;
                OnPropertyChanged(nameof(ItemTemplate));
            }
        }
        /// <summary>
        /// Each call adds another handler. After every tap on a real item, the handler clears
        /// SelectedItem so the tapped row does not stay selected.
        /// </summary>
        public void DisableSelection()
        {
            this.InnerListView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null)
                    return;

                ((ListView)sender!).SelectedItem = null;
            };
        }

        /// <summary>
        /// Example: Count 40, TriggerCount 30, Trigger item X, not loading, NoMoreData false. When
        /// X appears, _itemTrigger is cleared and LoadMoreItems is raised. With Count 20 (not above
        /// 30), or while loading, nothing happens. Appearance of any item other than X is also
        /// ignored.
        /// </summary>
        private void InnerListView_OnItemAppearing(object? sender, ItemVisibilityEventArgs e)
        {
            if (_updatableListViewModel == null)
                return;

            if (_updatableListViewModel.IsLoading || _count <= _updatableListViewModel.TriggerCount)
            {
                return;
            }

            if (_updatableListViewModel.NoMoreData)
            {
                return;
            }

            if (e.Item != _itemTrigger)
            {
                return;
            }

            _itemTrigger = null;

            LoadMoreItems?.Invoke();
        }

        /// <summary>
        /// Refreshes the paging snapshot from the attached list; with no list attached it leaves
        /// the previous values unchanged.
        /// </summary>
        private void UpdatableListViewModelOnItemsUpdated()
        {
            if (_updatableListViewModel == null)
            {
                return;
            }

            _count = _updatableListViewModel.Count;
            _itemTrigger = _updatableListViewModel.Trigger;
        }
    }
}
