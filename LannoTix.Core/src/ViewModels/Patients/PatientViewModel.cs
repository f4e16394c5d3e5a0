/*
 * Drives one patient's detail page. It first fills the patient relation, the document and note
 * counts and an upcoming-appointments flag from local repositories. Then, when the connectivity
 * service reports a connection, it refreshes patients, notifications, appointments, documents and
 * notes in parallel and re-reads the local data for this patient. Work runs off the caller's
 * thread, and most results reach bound properties through App.InvokeOnMainThread. Appointments are
 * loaded once on demand, notifications are paged in blocks of thirty under a semaphore, and the
 * displayed note count sums standalone notes and appointments that have a description.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Extensions;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Jetbrains.Annotations;

namespace LannoTix.Core.ViewModels.Patients
{
	public class PatientViewModel : PageViewModelBase, IHaveRelation, IHaveRefreshCommand
	{
		/// <summary>
		/// Page size for notification queries. A page shorter than this marks the list as
		/// exhausted, and the skip offset advances by this amount after each page.
		/// </summary>
		private const int NotificationBulkCount = 30;

		private string _lastName;
		private string _firstName;
		/// <summary>
		/// Offset of the next page for LoadMoreNotifications. Reloading the first page resets it to
		/// one page, so after one extra page it is 60.
		/// </summary>
		private int _notificationSkipPosition;
		private Appointment _nextAppointment;
		private List<Appointment> _nextAppointments;
		private IEnumerable<Appointment> _appointments;
		private int _documentCount;
		private PhysicianPatientRelation _relation;
		private UpdatableList<NotificationModel> _lastNotifications = new UpdatableList<NotificationModel>(10);
		/// <summary>
		/// Written from background tasks and only ever shown through NoteCount as the sum of this
		/// count and the appointment-note count.
		/// </summary>
		private volatile int _noteCount;
		/// <summary>
		/// Number of this patient's appointments with a non-empty description, updated by every
		/// call to GetAppointments.
		/// </summary>
		private volatile int _appointmentNoteCount;
		private int _totalNoteCount;
		private bool _hasAppointments;
		/// <summary>
		/// Serializes the first-page reload and load-more, so the skip offset and NoMoreData are
		/// never updated by both at once.
		/// </summary>
		private readonly SemaphoreSlim _notificationSemaphore = new SemaphoreSlim(1);
		/// <summary>
		/// Allows only one RefreshAsync past its connectivity check at a time.
		/// </summary>
		private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1);
		private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
		private readonly NotificationRepository _notificationRepository = MobileUnity.Resolve<NotificationRepository>();
		private readonly DocumentRepository _documentRepository = MobileUnity.Resolve<DocumentRepository>();
		private readonly NoteRepository _noteRepository = MobileUnity.Resolve<NoteRepository>();
		private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
		private readonly MotiveRepository _motiveRepository = MobileUnity.Resolve<MotiveRepository>();
		private readonly AssetRepository _assetRepository = MobileUnity.Resolve<AssetRepository>();
		/// <summary>
		/// Set before loading starts, so later calls return at once even if the first load threw.
		/// </summary>
		private bool _appointmentLoaded;
		/// <summary>
		/// Maps physician id to "LastName FirstName" and is built once from the office settings.
		/// </summary>
		private readonly IReadOnlyDictionary<string, string> _physicians;
		private readonly string _currentUserId;
		private readonly UserSettings _userSettings;

		public delegate void RelationUpdatedHandler(PatientViewModel vm);

		/// <summary>
		/// informe la page qu'une nouvelle adresse est chargée
		/// </summary>
		public event RelationUpdatedHandler RelationUpdated;

		/// <summary>
		/// Reads UserSettings.Current once. ToDictionary throws if two office physicians share an
		/// id.
		/// </summary>
		public PatientViewModel()
		{
			_userSettings = UserSettings.Current;
			_physicians = _userSettings.OfficePhysicians.Physicians.ToDictionary(x => x.Id, d => d.LastName + " " + d.FirstName);
			_currentUserId = _userSettings.OfficePhysicians.Current;
		}

		public PatientViewModel(int patientId)
			: this()
		{
			PatientId = patientId;
		}

		public PatientViewModel(int patientId, string lastname, string firstName)
			: this(patientId)
		{
			LastName = lastname;
			FirstName = firstName;
		}

		public async Task Initialize()
		{
			await Task.Run(InitializeAsync);
		}

		/// <summary>
		/// The cache load sets IsRefreshing and clears it in its finally block, so the refresh that
		/// follows is not skipped by its IsRefreshing guard.
		/// </summary>
		private async Task InitializeAsync()
		{
			await GetDataFromCache();
			await RefreshAsync();
		}

		/// <summary>
		/// While this runs, IsRefreshing is true, so a concurrent RefreshAsync returns without
		/// doing anything.
		/// </summary>
		private async Task GetDataFromCache()
		{
			try
			{
				ShowProgressBar(true);
				IsRefreshing = true;				
				await Task.Delay(100);
				await GetPatientFromCache(PatientId);
				DocumentCount = await _documentRepository.CountForPatient(PatientId);
				_noteCount = await _noteRepository.CountForPatient(PatientId);
				_appointmentNoteCount = await _appointmentRepository.NoteCount(PatientId);
				// For example, 3 standalone notes and 2 described appointments give 5.
				NoteCount = _noteCount + _appointmentNoteCount;
				
				HasAppointments = await _appointmentRepository.PatientHasAppointmentsToCome(PatientId);	
			}
			finally
			{
				ShowProgressBar(false);
				IsRefreshing = false;
			}
		}

		public async Task LoadAppointmentsAsync()
		{
			await Task.Run(LoadAppointments);
		}

		/// <summary>
		/// Runs once per instance. The list is built on the background thread, and only the
		/// assignment to Appointments is dispatched to the main thread.
		/// </summary>
		private async Task LoadAppointments()
		{
			try
			{
				if (_appointmentLoaded)
				{
					return;
				}

				_appointmentLoaded = true;
				ShowProgressBar(true);
				IsRefreshing = true;
				await Task.Delay(100);
				var appointments = await GetAppointments();
				App.InvokeOnMainThread(() =>
				{
					Appointments = appointments;
				});
			}
			finally
			{
				ShowProgressBar(false);
				IsRefreshing = false;
			}
		}

		/// <summary>
		/// If the repository has no relation for the id, the bound properties keep their current
		/// values.
		/// </summary>
		private async Task GetPatientFromCache(int id)
		{
			var relation = await _patientRepository.One(id);
			if (relation == null)
			{
				return;
			}

			App.InvokeOnMainThread(() =>
			{
				Relation = relation;
				LastName = relation.Patient.LastName;
				FirstName = relation.Patient.FirstName;
				// Raised explicitly because the Relation setter stays silent when the repository
				// returns the same instance.
				RaisePropertyChanged(() => Relation);

				// previens la page
				if (RelationUpdated != null && Device.RuntimePlatform != "WinUI")
				{
					RelationUpdated(this);
				}

				RaisePropertyChanged(() => AddressVisibility);
			});
		}

		public async Task Refresh()
		{
			await Task.Run(RefreshAsync);
		}

		/// <summary>
		/// Returns at once while a cache load or another refresh is marked. When offline it returns
		/// inside the try, so the finally block still hides the progress bar and releases the
		/// semaphore.
		/// </summary>
		private async Task RefreshAsync()
		{
			if (IsRefreshing)
			{
				return;
			}

			await _refreshSemaphore.WaitAsync();
			try
			{
				if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
				{
					return;
				}

				ShowProgressBar(true);
				IsRefreshing = true;
				await Task.Delay(100);
				// The five refreshes run concurrently. Each one just returns on an unsuccessful
				// response, leaving that part of the page with its cached values.
				var list = new[]
				{
					RefreshPatient(),
					RefreshNotifications(),
					RefreshAppointments(),
					RefreshDocuments(),
					RefreshNotes()
				};
				await Task.WhenAll(list);
			}
			finally
			{
				ShowProgressBar(false);
				IsRefreshing = false;
				_refreshSemaphore.Release();
			}
		}

		private async Task RefreshAppointments()
		{

			var response = await _appointmentRepository.Refresh();
			if (!response.IsSuccess)
			{
				return;
			}

			var appointments = await GetAppointments();

			App.InvokeOnMainThread(() =>
			{
				// Recomputed here because GetAppointments has just updated the appointment-note
				// count.
				NoteCount = _appointmentNoteCount + _noteCount;
				Appointments = appointments;
			});
		}

		/// <summary>
		/// Completes each appointment with its motives and assets, computes its duration, then
		/// updates the appointment-note count and the physician names as a side effect.
		/// </summary>
		private async Task<List<Appointment>> GetAppointments()
		{
			var appointments = await _appointmentRepository.AllForPatient(PatientId);
			await _motiveRepository.FillAppointments(appointments);
			await _assetRepository.FillAppointments(appointments);
			appointments.ForEach(x => x.ComputeDuration());
			_appointmentNoteCount = appointments.Count(x => !string.IsNullOrEmpty(x.Description));
			SetPhysicianName(appointments);
			return appointments;
		}

		/// <summary>
		/// Acts only when office sync is on. Names are set only for physicians other than the
		/// current user who are in the map, and other items keep their PhysicianName.
		/// </summary>
		private void SetPhysicianName(IEnumerable<Appointment> items)
		{
			if (!_userSettings.SyncOffice)
			{
				return;
			}

			items.Where(x => x.PhysicianId != _currentUserId && _physicians.ContainsKey(x.PhysicianId))
				.ForEach(x => x.PhysicianName = _physicians[x.PhysicianId]);
		}

		private void SetPhysicianName(IEnumerable<NotificationModel> items)
		{
			if (!_userSettings.SyncOffice)
			{
				return;
			}

			items.Where(x => x.PhysicianId != _currentUserId && _physicians.ContainsKey(x.PhysicianId))
				.ForEach(x => x.PhysicianName = _physicians[x.PhysicianId]);
		}

		private async Task RefreshNotes()
		{
			var response = await _noteRepository.Refresh();
			if (!response.IsSuccess)
			{
				return;
			}

			var list = await _noteRepository.AllForPatient(PatientId);
			// The count covers this patient's notes as stored locally after the refresh.
			_noteCount = list.Count;
			App.InvokeOnMainThread(() =>
			{
				NoteCount = _appointmentNoteCount + _noteCount;
			});
		}

		private async Task RefreshDocuments()
		{
			var response = await _documentRepository.Refresh();
			if (!response.IsSuccess)
			{
				return;
			}
			// Counts this patient's documents after a successful refresh. The count is taken off
			// the main thread and assigned on it.
			var list = await _documentRepository.AllForPatient(PatientId);
			var documentCount = list.Count;
			App.InvokeOnMainThread(() =>
			{
				DocumentCount = documentCount;
			});
		}

		private async Task RefreshPatient()
		{
			var response = await _patientRepository.Refresh();
			if (!response.IsSuccess)
			{
				return;
			}
			await GetPatientFromCache(PatientId);
		}

		private async Task RefreshNotifications()
		{
			var response = await _notificationRepository.Refresh();
			if (!response.IsSuccess)
			{
				return;
			}
			await GetCachedNotifications();
		}

		public async Task LoadNotificationsAsync()
		{
			await Task.Run(GetCachedNotifications);
		}

		private async Task GetCachedNotifications()
		{
			var lastNotifications = await GetLastNotifications();
			SetPhysicianName(lastNotifications);
			App.InvokeOnMainThread(() =>
			{
				LastNotifications.SetList(lastNotifications);
			});
		}

		/// <summary>
		/// Resets NoMoreData before fetching the first page and sets the offset to one page
		/// whatever the page size actually returned.
		/// </summary>
		private async Task<IEnumerable<NotificationModel>> GetLastNotifications()
		{
			await _notificationSemaphore.WaitAsync();
			try
			{
				LastNotifications.NoMoreData = false;
				var lastNotifications = await GetNotifications(0);
				_notificationSkipPosition = NotificationBulkCount;
				return lastNotifications;
			}
			finally
			{
				_notificationSemaphore.Release();
			}
		}

		/// <summary>
		/// With the offset at 30, this fetches the next 30 items after the first 30, appends them
		/// and moves the offset to 60.
		/// </summary>
		public async Task LoadMoreNotifications()
		{
			await _notificationSemaphore.WaitAsync();
			try
			{
				var notifications = await GetNotifications(_notificationSkipPosition);
				SetPhysicianName(notifications);
				_notificationSkipPosition += NotificationBulkCount;
				LastNotifications.AddRange(notifications);
			}
			finally
			{
				_notificationSemaphore.Release();
			}
		}

		/// <summary>
		/// IsLoading stays true for the duration of the query. For example, a page of 12 items is
		/// under 30, so NoMoreData is set and paging stops.
		/// </summary>
		private async Task<IEnumerable<NotificationModel>> GetNotifications(int skip)
		{
			try
			{
				LastNotifications.IsLoading = true;
				var list = await _notificationRepository.AllForPatient(PatientId, NotificationBulkCount, skip);
				if (list.Count() < NotificationBulkCount)
				{
					LastNotifications.NoMoreData = true;
				}

				return list;
			}
			finally
			{
				LastNotifications.IsLoading = false;
			}
		}

		/// <summary>
		/// True when the patient exists and at least one of address, zip code or city is non-empty.
		/// </summary>
		public bool AddressVisibility => Relation?.Patient != null && (!string.IsNullOrEmpty(Relation.Patient.Address)
		                                                               || !string.IsNullOrEmpty(Relation.Patient.Zipcode)
		                                                               || !string.IsNullOrEmpty(Relation.Patient.City));

		[UsedImplicitly]
		public string LastName
		{
			get => _lastName;
			set
			{
				// Uses an ordinal comparison and also notifies PatientName, which is composed from
				// both name parts.
				if (string.Equals(_lastName, value, StringComparison.Ordinal))
				{
					return;
				}

				_lastName = value;
				RaisePropertyChanged(nameof(PatientName));
				RaisePropertyChanged(nameof(LastName));
			}
		}

		[UsedImplicitly]
		public string FirstName
		{
			get => _firstName;
			set
			{
				if (string.Equals(_firstName, value, StringComparison.Ordinal))
				{
					return;
				}

				_firstName = value;
				RaisePropertyChanged(nameof(PatientName));
				RaisePropertyChanged(nameof(FirstName));
			}
		}

		[UsedImplicitly]
		public int PatientId { get; }

		[UsedImplicitly]
		public string PatientName => $"{LastName} {FirstName}";

		public Appointment NextAppointment
		{
			get => _nextAppointment;
			set
			{
				if (Equals(_nextAppointment, value))
				{
					return;
				}

				_nextAppointment = value;
				RaisePropertyChanged(() => NextAppointment);
			}
		}

		public List<Appointment> NextAppointments
		{
			get => _nextAppointments;
			set
			{
				if (Equals(_nextAppointments, value))
				{
					return;
				}

				_nextAppointments = value;
				RaisePropertyChanged(() => NextAppointments);
			}
		}

		public int DocumentCount
		{
			get => _documentCount;
			set
			{
				if (_documentCount == value)
				{
					return;
				}

				_documentCount = value;
				RaisePropertyChanged(() => DocumentCount);
			}
		}

		/// <summary>
		/// Backed by _totalNoteCount, which is separate from the two partial counts it is computed
		/// from.
		/// </summary>
		public int NoteCount
		{
			get => _totalNoteCount;
			set
			{
				if (_totalNoteCount == value)
				{
					return;
				}
				_totalNoteCount = value;
				RaisePropertyChanged(() => NoteCount);
			}
		}

		[UsedImplicitly]
		public bool IsOnQueue => Relation?.IsOnQueue ?? false;

		[UsedImplicitly]
		public bool HasStartDate => Relation?.StartDate != null;

		public PhysicianPatientRelation Relation
		{
			get => _relation;
			set
			{
				// Compared by reference. Each change re-notifies the properties derived from the
				// relation.
				if (ReferenceEquals(value, _relation))
				{
					return;
				}

				_relation = value;
				RaisePropertyChanged(() => AddressVisibility);
				RaisePropertyChanged(() => IsOnQueue);
				RaisePropertyChanged(() => HasStartDate);
				RaisePropertyChanged(() => Relation);
				RaisePropertyChanged(() => AddressVisibility);
			}
		}

		public UpdatableList<NotificationModel> LastNotifications
		{
			get => _lastNotifications;
			set
			{
				if (Equals(_lastNotifications, value))
				{
					return;
				}

				_lastNotifications = value;
				RaisePropertyChanged(() => LastNotifications);
			}
		}

		public IEnumerable<Appointment> Appointments
		{
			get => _appointments;
			set
			{
				if (Equals(_appointments, value))
				{
					return;
				}

				_appointments = value;
				RaisePropertyChanged(() => Appointments);
				// Upcoming means StartDateTime at or after now, in ascending order.
				// NextAppointment is the first of them, or null if none. A null or empty list
				// leaves both previous values in place.
				if (_appointments != null && _appointments.Any())
				{
					var now = MobileUnity.Resolve<IDateTimeService>().Now;
					NextAppointment = _appointments.Where(x => x.StartDateTime >= now).OrderBy(x => x.StartDateTime).FirstOrDefault();
					NextAppointments = _appointments.Where(x => x.StartDateTime >= now).OrderBy(x => x.StartDateTime).ToList();
				}

				RaisePropertyChanged(() => Appointments);
			}
		}

		/// <summary>
		/// Set only from the cache load, from the repository's check for appointments still to
		/// come.
		/// </summary>
		public bool HasAppointments
		{
			get => _hasAppointments;
			set
			{
				if (_hasAppointments == value)
				{
					return;
				}

				_hasAppointments = value;
				RaisePropertyChanged(() => HasAppointments);
			}
		}
	}
}
