using System.Windows.Input;
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.Xaml.Agenda.Canvas;
using LannoTix.Core.Views.Xaml.Agenda.Header;
using LannoTix.Core.Views.Xaml.Agenda.NewSlotViews;

namespace LannoTix.Core.Views.Xaml.Agenda
{
    /// <summary>
    /// Les jours de l'agenda d'AgendaViewV2 (x:Name AgendaDay) : l'en-tête de chaque jour (statistiques
    /// et notes) au-dessus de la grille que dessine AgendaCanvas, dans un RefreshView.
    /// Pendant une série, un appui est passé à la page (AppointmentSerieTapped). Le double appui sur un
    /// rendez-vous et le glissement sont passés à la page ; sur une case vide, il ouvre NewSlotDispatcher.
    /// </summary>
    public class AgendaDayView : ContentView
    {
        public static readonly BindableProperty AppointmentsInfoProperty = BindableProperty.Create(
            nameof(AppointmentsInfo), typeof(IList<AgendaDayModel>), typeof(AgendaDayView),
            propertyChanged: (bindable, _, _) => ((AgendaDayView)bindable).SetDays());

        public static readonly BindableProperty IsAppointmentSerieProperty = BindableProperty.Create(
            nameof(IsAppointmentSerie), typeof(bool), typeof(AgendaDayView), false);

        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(
            nameof(IsRefreshing), typeof(bool), typeof(AgendaDayView), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(
            nameof(RefreshCommand), typeof(ICommand), typeof(AgendaDayView));

        private readonly Grid _headers;
        private readonly AgendaCanvas _canvas;

        public AgendaDayView()
        {
            _headers = new Grid { ColumnSpacing = 0 };
            _canvas = new AgendaCanvas();

            var tap = new TapGestureRecognizer();
            tap.Tapped += Canvas_OnTapped;
            _canvas.GestureRecognizers.Add(tap);
            var doubleTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            doubleTap.Tapped += Canvas_OnDoubleTapped;
            _canvas.GestureRecognizers.Add(doubleTap);
            foreach (var direction in new[] { SwipeDirection.Left, SwipeDirection.Right })
            {
                var swipe = new SwipeGestureRecognizer { Direction = direction };
                swipe.Swiped += (s, e) => Swiped?.Invoke(this, e);
                _canvas.GestureRecognizers.Add(swipe);
            }

            var refreshView = new RefreshView { Content = new ScrollView { Content = _canvas } };
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding(nameof(IsRefreshing), BindingMode.TwoWay, source: this));
            refreshView.SetBinding(RefreshView.CommandProperty, new Binding(nameof(RefreshCommand), source: this));

            var grid = new Grid { RowSpacing = 0, RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) } };
            grid.Add(_headers);
            grid.Add(refreshView, 0, 1);
            Content = grid;
        }

        public event EventHandler<TimeAppointment>? DoubleTapped;
        public event EventHandler<TimeAppointment>? AppointmentSerieTapped;
        public event EventHandler<SwipedEventArgs>? Swiped;

        /// <summary>La page qui porte l'agenda.</summary>
        public ContentPageBase? ParentPage { get; set; }

        /// <summary>Tenu par la page pendant que le panneau d'information est ouvert : un appui ne fait alors rien.</summary>
        public bool IsAppointmentInfoOpen { get; set; }

        public IList<AgendaDayModel> AppointmentsInfo
        {
            get => (IList<AgendaDayModel>)GetValue(AppointmentsInfoProperty);
            set => SetValue(AppointmentsInfoProperty, value);
        }

        public bool IsAppointmentSerie
        {
            get => (bool)GetValue(IsAppointmentSerieProperty);
            set => SetValue(IsAppointmentSerieProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public ICommand? RefreshCommand
        {
            get => (ICommand?)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        /// <summary>Redessine la grille (couleurs de l'agenda changées).</summary>
        public void Refresh()
        {
            _canvas.Refresh();
        }

        /// <summary>Montre ou cache les en-têtes des jours (statistiques et notes).</summary>
        public async void ShowStatsPanel(bool show, bool animate)
        {
            if (show)
            {
                _headers.IsVisible = true;
            }
            if (animate)
            {
                await _headers.FadeTo(show ? 1 : 0, 250);
            }
            else
            {
                _headers.Opacity = show ? 1 : 0;
            }
            _headers.IsVisible = show;
        }

        /// <summary>
        /// Une colonne d'en-tête par jour, après la colonne des heures, comme la grille de AgendaCanvas.
        /// </summary>
        private void SetDays()
        {
            var days = AppointmentsInfo ?? new List<AgendaDayModel>();
            _canvas.AppointmentsInfo = days;

            _headers.Clear();
            _headers.ColumnDefinitions.Clear();
            _headers.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(AgendaInfoModel.FirstColWidth)));
            for (var i = 0; i < days.Count; i++)
            {
                _headers.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                var day = new StackLayout { Spacing = 0 };
                day.Add(new Label
                {
                    Text = days[i].Date.ToString("ddd d"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = days[i].IsCurrent ? FontAttributes.Bold : FontAttributes.None
                });
                var header = new AgendaHeaderView();
                header.SetInfo(days[i]);
                day.Add(header);
                _headers.Add(day, i + 1);
            }
        }

        private void Canvas_OnTapped(object? sender, TappedEventArgs e)
        {
            if (IsAppointmentInfoOpen || !IsAppointmentSerie || e.GetPosition(_canvas) is not Point point)
            {
                return;
            }

            // Une case vide devient un nouveau rendez-vous de la série.
            var appointment = FindAppointment(point) ?? NewSerieAppointment(point);
            if (appointment != null)
            {
                AppointmentSerieTapped?.Invoke(this, appointment);
            }
        }

        private async void Canvas_OnDoubleTapped(object? sender, TappedEventArgs e)
        {
            if (e.GetPosition(_canvas) is Point point && FindAppointment(point) is { } appointment)
            {
                DoubleTapped?.Invoke(this, appointment);
            }
            // Une case vide : un nouveau créneau à son jour et son heure, pour le praticien de ce jour (hors série).
            else if (!IsAppointmentSerie && ParentPage != null && e.GetPosition(_canvas) is Point cell && SlotAt(cell) is { } slot)
            {
                await ParentPage.Navigation.PushModalAsync(new NavigationPageBase(new NewSlotDispatcher(slot.Start, slot.Day.UserId)));
            }
        }

        private TimeAppointment? FindAppointment(Point point)
        {
            var scalingFactor = _canvas.ScalingFactor();
            return _canvas.CheckForTouches(point.X * scalingFactor, point.Y * scalingFactor)?.TimeSlot.Appointment;
        }

        private TimeAppointment? NewSerieAppointment(Point point)
        {
            if (SlotAt(point) is not { } slot)
            {
                return null;
            }

            var appointment = new Appointment
            {
                StartDateTime = slot.Start,
                EndDateTime = slot.Start,
                Status = AppointmentStatus.Available,
                PhysicianId = slot.Day.UserId,
                IsNewSerie = true
            };
            return new TimeAppointment(appointment);
        }

        /// <summary>
        /// Le jour et l'heure de la case touchée : une ligne par pas (Step lignes par heure de RowHeight
        /// chacune), une colonne par jour après la colonne des heures.
        /// </summary>
        private (AgendaDayModel Day, DateTime Start)? SlotAt(Point point)
        {
            var days = AppointmentsInfo;
            if (days is null || days.Count == 0 || point.X < AgendaInfoModel.FirstColWidth)
            {
                return null;
            }

            var info = new AgendaInfoModel(UserSettings.Current);
            var column = (int)((point.X - AgendaInfoModel.FirstColWidth) / ((_canvas.Width - AgendaInfoModel.FirstColWidth) / days.Count));
            var row = (int)(point.Y / info.RowHeight);
            var hour = info.StartHour + row / info.Step;
            if (column >= days.Count || hour >= info.EndHour)
            {
                return null;
            }

            var day = days[column];
            return (day, day.Date.Date.AddHours(hour).AddMinutes(row % info.Step * 60 / info.Step));
        }
    }
}
