/*
 * Keeps one user's app preferences and SMS wording in a single process-wide instance, Current,
 * stored as JSON in a per-username file through IFileService. Current stays null until Initialize
 * runs. Initialize loads the file or falls back to defaults. Save writes Current back under the
 * same static lock. Logout clears Current so the next Initialize reloads it. The SMS helpers
 * return a stored custom text, a built-in wording or a message assembled at random from the
 * Messages phrase groups.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Bridge;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Sync;
using Microsoft.Maui.Controls;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Local
{
	public class UserSettings
	{
		/// <summary>
		/// The username goes in at {0}, so each user has a separate file. TestFilename replaces it
		/// when App.IsTesting is set, which keeps test runs apart from real data.
		/// </summary>
		private const string Filename = "userSettings-v5-{0}.dat";
		private const string TestFilename = "test-userSettings-v5-{0}.dat";
		/// <summary>
		/// Static and shared by Initialize and Save, so a load and a write never interleave,
		/// whichever instance calls Save.
		/// </summary>
		private static readonly object Lock = new object();

		#region json properties

		/// <summary>
		/// Property initializers run for both constructors and before Json.NET fills in values, so
		/// these defaults also apply to any key missing from a saved file. Changing a JsonProperty
		/// key makes existing files load that value as its default.
		/// </summary>
		[JsonProperty(PropertyName = "ash")]
		public int AgendaStartHour { get; set; } = 7;

		[JsonProperty(PropertyName = "aeh")]
		public int AgendaEndHour { get; set; } = 21;

		[JsonProperty(PropertyName = "as")]
		public int AgendaStep { get; set; } = 2;

		[JsonProperty(PropertyName = "alh")]
		public int AgendaLineHeight { get; set; } = 40;

		[JsonProperty(PropertyName = "pnt")]
		public int PushNotificationType { get; set; } = int.MaxValue;

		[JsonProperty(PropertyName = "st")]
		public MobileSmsTrigger MobileSmsTrigger { get; set; } = MobileSmsTrigger.LaunchTheDayBeforeFrom8;

		[JsonProperty(PropertyName = "dbs2")]
		public int DelayBetweenSms { get; set; } = 6;

		/// <summary>
		/// Gets or sets the default SMS text for the SMS "by day".
		/// </summary>
		[JsonProperty(PropertyName = "lmsbd")]
		public string LastMessageSmsByDay { get; set; } = "Bonjour, c'est votre kiné. J'aurai 10 minutes de retard pour votre séance. Merci de votre compréhension.";

		/// <summary>
		/// Gets or sets the default SMS text for the SMS "summary".
		/// </summary>
		[JsonProperty(PropertyName = "lmss")]
		public string LastMessageSmsSummary { get; set; } = "Bonjour, voici le récapitulatif de vos rendez-vous. %%r À bientôt";

		/// <summary>
		/// This default matches the built-in fallback in GetReminderSmsText. The %%d token stays as
		/// written, because nothing in this class replaces it.
		/// </summary>
		[JsonProperty(PropertyName = "csr")]
		public string CustomSmsReminderText { get; set; } = "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Bonne journée!";

		[JsonProperty(PropertyName = "csbr")]
		public string CustomSmsBillReminderText { get; set; } = "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Pensez à votre carte vitale. Bonne journée!";

		[JsonProperty(PropertyName = "um")]
		public bool UseMorphing { get; set; } = true;

		[JsonProperty(PropertyName = "csp")]
		public string CustomSmsSuggestionText { get; set; } = "Bonjour, c'est votre kiné. Je vous propose un rendez-vous le %%d. Bonne journée!";

		/// <summary>
		/// Gets or sets the default Message format for all SMS.
		/// </summary>
		[JsonProperty(PropertyName = "s")]
		public string DefaultSmsText { get; set; } = "Bonjour, c'est votre kiné. ";

		[JsonProperty(PropertyName = "sbl")]
		public int SmsBulkLength { get; set; } = 10;

		#endregion json properties

		public UserSettings()
		{
		}

		/// <summary>
		/// Called only from Initialize when no usable saved file exists. Phones show 1 day in
		/// portrait and 5 in landscape, and other idioms show 5 in both. Deserialized settings skip
		/// this constructor, so their day counts and Username come from the JSON, or are 0 and null
		/// when absent.
		/// </summary>
		private UserSettings(string username)
			: this()
		{
			if (Device.Idiom == TargetIdiom.Phone)
			{
				AgendaDayCountPortrait = 1;
				AgendaDayCountLandscape = 5;
			}
			else
			{
				AgendaDayCountPortrait = 5;
				AgendaDayCountLandscape = 5;
			}
			Username = username;
		}

		[JsonProperty(PropertyName = "haa")]
		public bool HideAvailableAppointments { get; set; }

		[JsonProperty(PropertyName = "hc")]
		public bool HideCancelledAppointments { get; set; }

		[JsonProperty(PropertyName = "hpn")]
		public bool HidePhysicianNotifications { get; set; }

		[JsonProperty(PropertyName = "adcp")]
		public int AgendaDayCountPortrait { get; set; }

		[JsonProperty(PropertyName = "adcl")]
		public int AgendaDayCountLandscape { get; set; }

		[JsonProperty(PropertyName = "it")]
		public string IdentityToken { get; set; }

		[JsonProperty(PropertyName = "u")]
		public string Username { get; set; }

		[JsonProperty(PropertyName = "anbs")]
		public AppointmentStatus AgendaNavigationBarStats { get; set; }

		[JsonProperty(PropertyName = "d")]
		public int DatabaseVersion { get; set; }

		public const int CurrentDatabaseVersion = 1;

		[JsonProperty(PropertyName = "hcav3")]
		public bool HasConfiguredApplication { get; set; }

		[JsonProperty(PropertyName = "hssw")]
		public bool HasSeenSmsWarning { get; set; }

		[JsonProperty(PropertyName = "sc")]
		public bool SynchronizeContacts { get; set; }

		[JsonProperty(PropertyName = "sa")]
		public bool SynchronizeAppointments { get; set; }

		[JsonProperty(PropertyName = "p")]
		public PhysicianParameters PhysicianParameters { get; set; }

		[JsonProperty(PropertyName = "hds")]
		public bool HideDocumentSlider { get; set; }

		[JsonProperty(PropertyName = "ldsv")]
		public DateTime LastDocumentSliderView { get; set; }

		[JsonProperty(PropertyName = "ac")]
		public AgendaColor AgendaColor { get; set; }

		[JsonProperty(PropertyName = "spt")]
		public bool ShouldPushToken { get; set; }

		[JsonProperty(PropertyName = "v")]
		public Version LastPushedVersion { get; set; }

		[JsonProperty(PropertyName = "isph")]
		public bool IsStatsPanelHidden { get; set; }

		[JsonProperty(PropertyName = "so")]
		public bool SyncOffice { get; set; }

		[JsonProperty(PropertyName = "sp")]
		public string SelectedPhysician { get; set; }

		[JsonProperty(PropertyName = "lv")]
		public string LastLoggedVersion { get; set; }

		[JsonProperty(PropertyName = "lvd")]
		public DateTime LastLoggedVersionDate { get; set; }

		[JsonProperty(PropertyName = "ide")]
		public bool IsDevelopper { get; set; }

		[JsonProperty(PropertyName = "hasw")]
		public bool HasViewedSmsWarningView { get; set; }

		[JsonProperty(PropertyName = "lsr")]
		public DateTime LastSmsReminder { get; set; }

		[JsonProperty(PropertyName = "lsrc")]
		public int LastSmsReminderCount { get; set; }

		[JsonProperty(PropertyName = "ssd")]
		public bool IsAutoSmsReminderActivated { get; set; }

		[JsonProperty(PropertyName = "ssfnc")]
		public bool SmsIncludeToBeConfirmed { get; set; }

		[JsonProperty(PropertyName = "ssrn")]
		public bool ShowSmsReminderNotification { get; set; }

		[JsonProperty(PropertyName = "msira")]
		public bool ManualSmsIncludeRemindedAppointment { get; set; }

		[JsonProperty(PropertyName = "msinca")]
		public bool ManualSmsIncludeToBeConfirmed { get; set; }

		[JsonProperty(PropertyName = "mmst")]
		public MobileSmsTrigger ManualMobileSmsTrigger { get; set; }

		[JsonProperty(PropertyName = "meh")]
		public bool ManualExcludeHome { get; set; }

		[JsonProperty(PropertyName = "sor")]
		public bool SendOfficeReminder { get; set; }

		[JsonProperty(PropertyName = "seh")]
		public bool SmsExcludeHome { get; set; }

		[JsonProperty(PropertyName = "msor")]
		public bool ManualSendOfficeReminder { get; set; }

		[JsonProperty(PropertyName = "ssim")]
		public int SelectedSim { get; set; }

		[JsonProperty(PropertyName = "hpnp")]
		public bool HasPopNotificationsParameters { get; set; }

		[JsonProperty(PropertyName = "hrnoi")]
		public bool HasRequestNotificationsOnIos { get; set; }

		[JsonProperty(PropertyName = "smsts")]
		public List<SmsBulkLog> SmsTracesToSend { get; set; }

		[JsonProperty(PropertyName = "op")]
		public OfficePhysicians OfficePhysicians { get; set; }

		[JsonProperty(PropertyName = "oas")]
		public List<PhysicianSMSColorDTO> AllSharedPhysicians { get; set; }

		[JsonProperty(PropertyName = "sm")]
		public List<SmsSimMapping> SmsSimMapping { get; set; }

		[JsonProperty(PropertyName = "tut")]
		public Node<DocumentationTitleApi> Videos { get; set; }

		#region UserSetting properties

		[JsonProperty(PropertyName = "lmsr")]
		public string LastMessageSmsReminder { get; set; }

		[JsonProperty(PropertyName = "asc")]
		public AppointmentSummaryCriteria AppointmentSummaryCriteria { get; set; }

		[JsonProperty(PropertyName = "asp")]
		public string AppointmentSummaryPhysician { get; set; }

		[JsonProperty(PropertyName = "hsnsv")]
		public bool HasSeenNewSmsView { get; set; }

		[JsonProperty(PropertyName = "sbdica")]
		public bool SmsByDayIncludeCancelledAppointments { get; set; }

		[JsonProperty(PropertyName = "icsr")]
		public bool IsCustomSmsReminderText { get; set; }

		[JsonProperty(PropertyName = "mtt")]
		public string MorphingTailText { get; set; }

		[JsonProperty(PropertyName = "icsp")]
		public bool IsCustomSmsSuggestionText { get; set; }

		[JsonProperty(PropertyName = "icsbrp")]
		public bool IsCustomSmsBillReminderProposalText { get; set; }

		[JsonProperty(PropertyName = "ssb")]
		public bool SplitSmsBulk { get; set; }

		[JsonProperty(PropertyName = "anhs")]
		public bool AgendaNavigationBarHasScroll { get; set; }

		[JsonProperty(PropertyName = "ahdt")]
		public bool AgendaInfoShowed { get; set; }

		[JsonProperty(PropertyName = "aoc")]
		public int AgendaOpenCount { get; set; }

		[JsonProperty(PropertyName = "hapmb")]
		public bool HasAnimatedPatientMenuButton { get; set; }

		[JsonProperty(PropertyName = "mds")]
		public FileSort MyDocumentsSort { get; set; }

		[JsonProperty(PropertyName = "pds")]
		public FileSort PatientsDocumentsSort { get; set; }

		[JsonProperty(PropertyName = "ldf")]
		public QueueFilter LastQueueFilter { get; set; }

		[JsonProperty(PropertyName = "sap")]
		public DateTime? LastAppointmentSync { get; set; }

		[JsonProperty(PropertyName = "pbs")]
		public PhoneBookSynchronization PhoneBookSynchronized { get; set; }

		[JsonProperty(PropertyName = "pbct")]
		public ContactTypeSynchronization ContactTypeSynchronized { get; set; }

		[JsonProperty(PropertyName = "pbipwop")]
		public bool PhoneBookIncludePatientsWithoutPhones { get; set; }

		#endregion UserSetting properties
		#region Vega UserSettings

		[JsonProperty(PropertyName = "vas")]
		public bool VegaAutoSync { get; set; }

		[JsonProperty(PropertyName = "vpssd")]
		public DateTime? PatientSyncStartDate { get; set; }

		[JsonProperty(PropertyName = "vassd")]
		public DateTime? AppointmentsSyncStartDate { get; set; }

		[JsonProperty(PropertyName = "vpayssd")]
		public DateTime? PaymentsSyncStartDate { get; set; }

		[JsonProperty(PropertyName = "vlas")]
		public DateTime? VegaLastAppointmentSync { get; set; }

		[JsonProperty(PropertyName = "slps")]
		public DateTime? VegaLastPatientSync { get; set; }

		[JsonProperty(PropertyName = "vpm")]
		public List<PhysicianMapping> VegaPhysicianMapping { get; set; }

		[JsonProperty(PropertyName = "pdf")]
		public PatientDebtsFilter PatientDebtsFilter { get; set; }

		[JsonProperty(PropertyName = "vc")]
		public DbConnectionInfo VegaDbConnectionInfo { get; set; }

		#endregion Vega UserSettings

		/// <summary>
		/// This is the one instance every caller shares. It is null before Initialize and again
		/// after Logout.
		/// </summary>
		public static UserSettings Current { get; private set; }

		/// <summary>
		/// Returns true at once when Current already belongs to username, without rereading the
		/// file. Returns false only when the file does not exist, after installing fresh defaults.
		/// An empty file, JSON "null" or a JsonReaderException also gives fresh defaults but
		/// returns true. Other exceptions from reading or deserializing are not caught here.
		/// </summary>
		public static bool Initialize(string username)
		{
			lock (Lock)
			{
				if (Current != null && Current.Username == username)
				{
					return true;
				}

				var fs = MobileUnity.Resolve<IFileService>();
				var filename = App.IsTesting
					? string.Format(TestFilename, username)
					: string.Format(Filename, username);
				if (!fs.FileExists(filename))
				{
					Current = new UserSettings(username);
					return false;
				}
				var text = fs.ReadFileContent(filename);
				try
				{
					if (string.IsNullOrEmpty(text))
					{
						Current = new UserSettings(username);
					}
					else
					{
						// Here Username comes from the file content rather than from the username
						// argument.
						Current = JsonConvert.DeserializeObject<UserSettings>(text);
					}
				}
				catch (JsonReaderException)
				{
					// "Current" to be overwritten
					Current = null;
				}
				// Handles both the caught parse error and a deserializer result of null, so
				// Current is never null on return.
				if (Current == null)
				{
					Current = new UserSettings(username);
				}
				return true;
			}
		}

		/// <summary>
		/// Clears Current without saving, so the next Initialize, even for the same username,
		/// rereads the file.
		/// </summary>
		public static void Logout()
		{
			Current = null;
		}

		/// <summary>
		/// Serializes the shared Current instance and writes it through WriteOrCreate to the file
		/// named from this instance's Username. It holds the same lock as Initialize.
		/// </summary>
		public void Save()
		{
			lock (Lock)
			{
				var fs = MobileUnity.Resolve<IFileService>();
				var filename = App.IsTesting
					? string.Format(TestFilename, Username)
					: string.Format(Filename, Username);
				var text = JsonConvert.SerializeObject(Current);
				fs.WriteOrCreate(filename, text);
			}
		}

		/// <summary>
		/// GenerateMessage uses these seven phrase groups in order: greeting, sender, lead-in, verb
		/// phrase, appointment noun, date with the %%d token, and closing. An empty string lets its
		/// group add no words.
		/// </summary>
		private static readonly string[][] Messages =
		{
			new [] {"Bonjour.", "Bonjour,", "Bonjour!", "Rappel Kiné:", "Rappel automatique:", "RDV Kiné:"},
			new [] { "C'est votre kiné.", "Je suis votre kiné.", "C'est votre praticien.", "Je suis votre praticien.", string.Empty},
			new [] { "Comme convenu,", string.Empty, "Pour rappel,", "Pour mémoire,", "Pour information,", "Pour mention,"},
			new [] { "Pensez bien à",
				"Pensez à",
				"N'oubliez pas",
				"Venez bien à",
				"Pensez à bien venir à",
				"Pensez à être présent à",
				"Pensez à",
				"Vous avez",
				"Présentez vous bien à",

				"Voici un SMS pour",
				"Voici un memento pour",
				"Voici un rappel pour",
				"Voici un pense-bête pour",
				"Voici un aide-mémoire pour",
				"Voici une alerte pour",
				"Voici une note pour",
				"Voici une mention pour",
				"Voici une notification pour",

				"Ceci est un SMS pour",
				"Ceci est un memento pour",
				"Ceci est un rappel pour",
				"Ceci est un pense-bête pour",
				"Ceci est un aide-mémoire pour",
				"Ceci est une alerte pour",
				"Ceci est une note pour",
				"Ceci est une mention pour",
				"Ceci est une notification pour",

				"Je vous envoie un SMS pour",
				"Je vous envoie un memento pour",
				"Je vous envoie un rappel pour",
				"Je vous envoie un pense-bête pour",
				"Je vous envoie un aide-mémoire pour",
				"Je vous envoie une alerte pour",
				"Je vous envoie une note pour",
				"Je vous envoie une mention pour",
				"Je vous envoie une notification pour",

				"Je vous rappelle avec ce SMS",
				"Je vous rappelle avec ce memento",
				"Je vous rappelle avec ce pense-bête",
				"Je vous rappelle avec cet aide-mémoire",
				"Je vous rappelle avec cette alerte",
				"Je vous rappelle avec cette note",
				"Je vous rappelle avec cette mention",
				"Je vous rappelle avec cette notification",

				"Je vous informe que vous avez",
				"Je vous rappelle que vous avez",
				"Je vous notifie que vous avez",

				"Je vous informe de",
				"Je vous rappelle",
				"Je tiens à vous rappeler",
				"J'aimerais vous rappeler",
				"Je vous notifie de",
				"Je souhaite vous informer de",
				"Je souhaite vous rappeler",
				"Je souhaite vous notifier de",
				"Je vous fait part de"
				},

			new [] { "votre rendez-vous",
				"votre rendez-vous kiné",
				"votre RDV",
				"votre RDV kiné",
				"votre séance",
				"votre séance kiné",
				"votre rééducation",
				"votre rééducation kiné",
				"votre rééducation de kinésithérapie",
				"votre séance de rééducation"
			},

					new[]
					{
						"le %%d.",
						"ce %%d.",
						"du %%d.",
						"%%d."
					},

					new[]
					{
						"Merci.",
						"Merci et bonne journée.",
						"Merci beaucoup.",
						"Merci d'avance.",
						"À très bientôt.",
						"À bientôt.",
						"Bien cordialement.",
						"Cordialement.",
						"Bonne journée.",
						"Au plaisir.",
						"Bien à vous.",
						"Avec mes remerciements.",
						"Sincèrement.",
						"Avec mes salutations.",
						"Restant à votre disposition."
					}
		};

		/// <summary>
		/// Picks one phrase per group with a new Random and appends each followed by a space. It
		/// then adds MorphingTailText and trims both ends. When the text so far ends in ", ", the
		/// next non-empty phrase gets a lowercase first letter. Example: "Bonjour," then "C'est
		/// votre kiné." becomes "c'est votre kiné.", and with "Pour rappel," and "Vous avez" the
		/// result reads "Bonjour, c'est votre kiné. Pour rappel, vous avez votre séance le %%d.
		/// Merci.".
		/// </summary>
		public string GenerateMessage()
		{
			var message = "";
			var random = new Random();
			foreach (var array in Messages)
			{
				var newPiece = array[random.Next() % array.Length];
				// An empty pick appends only a space, so the text then ends in two spaces rather
				// than ", " and the next phrase keeps its capital letter.
				if (message.Length > 1 && message.EndsWith(", ") && !string.IsNullOrEmpty(newPiece))
				{
					newPiece = char.ToLower(newPiece[0]) + newPiece.Substring(1);
				}
				message += $"{newPiece} ";
			}

			// A null MorphingTailText adds nothing, because string concatenation treats null as
			// empty.
			message += MorphingTailText;

			message = message.Trim();
			return message;
		}

		/// <summary>
		/// Order of choice: a generated message when morphing is on for a non-manual send, or
		/// whenever forceGenerate is set. Next comes the bill-reminder text if the appointment has
		/// BillReminder and that custom text is enabled, then the custom reminder text if enabled,
		/// else the built-in wording. Example: isManual true, UseMorphing true and forceGenerate
		/// false skip generation, so a BillReminder appointment with
		/// IsCustomSmsBillReminderProposalText set gets CustomSmsBillReminderText.
		/// </summary>
		public string GetReminderSmsText(bool isManual = false, Appointment appointment = null, bool forceGenerate = false)
		{
			// The non-short-circuit | evaluates both sides, and they only read values, so here it
			// gives the same result as ||.
			if ((UseMorphing && !isManual) | forceGenerate)
			{
				return GenerateMessage();
			}
			else if (appointment != null && appointment.BillReminder && IsCustomSmsBillReminderProposalText)
			{
				return CustomSmsBillReminderText;
			}
			else if (IsCustomSmsReminderText)
			{
				return CustomSmsReminderText;
			}
			else
			{
				return "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Bonne journée!";
			}
		}

		/// <summary>
		/// Uses the same order as GetReminderSmsText but has no bill-reminder branch. It returns a
		/// generated message, then the custom suggestion text when IsCustomSmsSuggestionText is
		/// set, then the built-in suggestion wording.
		/// </summary>
		public string GetSuggestionSmsText(bool isManual = false, bool forceGenerate = false)
		{
			if ((UseMorphing && !isManual) | forceGenerate)
			{
				return GenerateMessage();
			}
			else if (IsCustomSmsSuggestionText)
			{
				return CustomSmsSuggestionText;
			}
			else
			{
				// The fallback text is the built-in suggestion wording.
				return "Bonjour, c'est votre kiné. Je vous propose un rendez-vous le %%d. Bonne journée!";
			}
		}

		/// <summary>
		/// Falls back to GlobalSettings.Current's LastUsername when no settings are loaded. Any
		/// exception is swallowed, so "Not logged" is returned only if that lookup throws. When
		/// both sources are null the result is null.
		/// </summary>
		public static string GetUserName()
		{
			var username = "Not logged";
			try
			{
				username = Current?.Username ?? GlobalSettings.Current?.LastUsername;
			}
			catch (Exception)
			{
			}
			return username;
		}
	}
}
