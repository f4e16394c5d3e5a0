/*
 * Lookup tables and two color pickers for the agenda and notification screens, keyed by the app's
 * enums: French labels, AwesomeCharV6 glyphs and colors. AppointmentStatusBackgroundColor and
 * AppointmentStatusTextColor map a status, a slot color and a private flag to a color by reading
 * the per-status slot-color tables at the end of the class through MaterialTheme.GetColor. All
 * fields are static and set by initializers, which C# runs in declaration order, so a field built
 * from another field must stay below it. Six notification tables share NotificationType keys: a
 * title, a short description, an icon and three full-sentence tables.
 */
using System.Collections;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.Helpers;

/// <summary>
/// Static class with no instances. Its type initializer runs every field initializer below before
/// the first field access. If any of them throws, for example ToDictionary on a repeated key, the
/// error surfaces as TypeInitializationException and the class stays unusable for the rest of the
/// process.
/// </summary>
public static class Dictionaries
{
    /// <summary>
    /// Parsed from hex once, when the type initializes, rather than on each call.
    /// </summary>
    private static readonly Color LightGreenColor = Color.FromArgb("#b3e4ab");
    private static readonly Color GreenColor = Color.FromArgb("#79D06A");
    /// <summary>
    /// Fixed background for Available and for any status without its own arm in
    /// AppointmentStatusBackgroundColor. It does not depend on the slot color or the private flag.
    /// </summary>
    private static readonly Color GrayColor = Color.FromArgb("#e1e1e1");

    /// <summary>
    /// Picks a status table first, then a key. InWaitingRoow and Present share the Confirmed table,
    /// NotConfirmed, Cancelled and Absent share the Cancelled table, and ToBeConfirmed and
    /// ToBeCancelled each have their own. For a private appointment the key is always
    /// SlotColor.Grey, whatever color is passed, so private slots keep the per-status tint but lose
    /// their own hue.
    /// </summary>
    public static Color AppointmentStatusBackgroundColor(AppointmentStatus status, SlotColor color, bool isPrivate)
    {
        // Trace: (Present, c, false) reads ConfirmedSlotColors with key c, while (Present, c,
        // true) reads ConfirmedSlotColors with key Grey. Available and every unlisted status skip
        // the tables and return GrayColor.
        return status switch
        {
            AppointmentStatus.ToBeConfirmed => isPrivate
                ? MaterialTheme.GetColor(ToBeConfirmedSlotColors, SlotColor.Grey)
                : MaterialTheme.GetColor(ToBeConfirmedSlotColors, color),
            AppointmentStatus.ToBeCancelled => isPrivate
                ? MaterialTheme.GetColor(ToBeCancelledSlotColors, SlotColor.Grey)
                : MaterialTheme.GetColor(ToBeCancelledSlotColors, color),
            AppointmentStatus.Confirmed
                or AppointmentStatus.InWaitingRoow
                or AppointmentStatus.Present =>
                isPrivate
                ? MaterialTheme.GetColor(ConfirmedSlotColors, SlotColor.Grey)
                : MaterialTheme.GetColor(ConfirmedSlotColors, color),
            AppointmentStatus.NotConfirmed 
                or AppointmentStatus.Cancelled 
                or AppointmentStatus.Absent => 
                isPrivate
                ? MaterialTheme.GetColor(CancelledSlotColors, SlotColor.Grey)
                : MaterialTheme.GetColor(CancelledSlotColors, color),
            AppointmentStatus.Available => GrayColor,
            _ => GrayColor
        };
    }

    /// <summary>
    /// Uses the same status groups as the background method, but a private appointment gets
    /// Colors.Black instead of a Grey-keyed lookup. The NotConfirmed/Cancelled/Absent arm does not
    /// test isPrivate: it always reads CancelledSlotTextColors with the given color, so a private
    /// cancelled slot still gets its own color's cancelled text.
    /// </summary>
    public static Color AppointmentStatusTextColor(AppointmentStatus status, SlotColor color, bool isPrivate)
    {
        // A new AppointmentStatus needs an arm here and the matching arm in
        // AppointmentStatusBackgroundColor. Otherwise it falls to the default arms and renders
        // black text on GrayColor.
        return status switch
        {
            AppointmentStatus.ToBeConfirmed => isPrivate 
                ? Colors.Black
                : MaterialTheme.GetColor(ToBeConfirmedSlotTextColors, color),
            AppointmentStatus.ToBeCancelled => isPrivate 
                ? Colors.Black
                : MaterialTheme.GetColor(ToBeCancelledSlotTextColors, color),
            AppointmentStatus.Confirmed or 
                AppointmentStatus.InWaitingRoow or
                AppointmentStatus.Present =>
                isPrivate 
                    ? Colors.Black
                    : MaterialTheme.GetColor(ConfirmedSlotTextColors, color),
            AppointmentStatus.NotConfirmed or
                AppointmentStatus.Cancelled or
                AppointmentStatus.Absent => MaterialTheme.GetColor(CancelledSlotTextColors, color),
            AppointmentStatus.Available => Colors.Black,
            _ => Colors.Black
        };
    }

    /// <summary>
    /// Ordered legend entries for calendar statistics, each built from a status, a French label and
    /// a color. It is a List behind IEnumerable, so enumeration yields Available, Confirmed,
    /// ToBeConfirmed in that order. Its colors are separate from CalendarStatisticDictionary and
    /// differ from it for Confirmed and ToBeConfirmed, so editing one table leaves the other as it
    /// was.
    /// </summary>
    public static readonly IEnumerable<CalendarStatisticType> CalendarStatisticLabels = new List<CalendarStatisticType>()
    {
        new CalendarStatisticType
        ( 
            AppointmentStatus.Available,
            "Disponibles",
            Colors.Silver
        ),
        new CalendarStatisticType
        ( 
            AppointmentStatus.Confirmed,
            "Confirmés",
            Color.FromArgb("#03A9F4")
        ),
        new CalendarStatisticType
        ( 
            AppointmentStatus.ToBeConfirmed,
            "À confirmer",
            Color.FromArgb("#81D4FA")
        ),
    };

    /// <summary>
    /// Color per status for the same three statuses as the legend list. An indexer lookup with any
    /// other status throws KeyNotFoundException, so code holding other statuses needs TryGetValue
    /// or ContainsKey.
    /// </summary>
    public static readonly Dictionary<AppointmentStatus, Color> CalendarStatisticDictionary = new()
    {
        { AppointmentStatus.Available, Colors.Silver },
        { AppointmentStatus.Confirmed, Color.FromArgb("#3EC4EF") },
        { AppointmentStatus.ToBeConfirmed, Color.FromArgb("#8FE4FF") },
    };

    /// <summary>
    /// French label per PhoneNumberType. readonly fixes only the reference; the dictionary stays
    /// mutable. PhoneNumberTypeDescriptionList is a copy made at initialization and would not see
    /// later changes.
    /// </summary>
    public static readonly Dictionary<PhoneNumberType, string> PhoneNumberTypeDescription = new()
    {
        {PhoneNumberType.Biper, "Bipeur" },
        {PhoneNumberType.ConsultingRoom, "Cabinet"},
        {PhoneNumberType.House, "Domicile"},
        {PhoneNumberType.HouseFax, "Fax domicile"},
        {PhoneNumberType.Main, "Principal"},
        {PhoneNumberType.Mobile, "Portable"},
        {PhoneNumberType.Office, "Bureau"},
        {PhoneNumberType.OfficeFax, "Fax bureau"},
        {PhoneNumberType.Other, "Autre"},
        {PhoneNumberType.Family, "Famille"},
        {PhoneNumberType.Father, "Père" },
        {PhoneNumberType.Mother, "Mère" },
        {PhoneNumberType.Daughter, "Fille"},
        {PhoneNumberType.Son, "Fils"},
        {PhoneNumberType.CareTaker, "Personnel Soignant"},
    };

    /// <summary>
    /// Projects each pair into a PhoneTypeOption, e.g. (Mobile, "Portable"). It must stay declared
    /// after PhoneNumberTypeDescription: static initializers run in textual order, and above it the
    /// source field would still be null, making Select throw during type initialization. Item order
    /// follows Dictionary enumeration, which .NET leaves unspecified.
    /// </summary>
    public static readonly List<PhoneTypeOption> PhoneNumberTypeDescriptionList = PhoneNumberTypeDescription
        .Select(x => new PhoneTypeOption(x.Key, x.Value)).ToList();

    /// <summary>
    /// French display name per CountryEnum. Only these eight values have an entry, so an indexer
    /// lookup with any other value throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<CountryEnum, string> CountryToString = new()
    {
        {CountryEnum.France, "France"},
        {CountryEnum.Swiss, "Suisse"},
        {CountryEnum.Belgium, "Belgique"},
        {CountryEnum.Tunisia, "Tunisie"},
        {CountryEnum.Algeria, "Algérie"},
        {CountryEnum.Marocco, "Maroc"},
        {CountryEnum.Canada, "Canada"},
        {CountryEnum.Luxembourg, "Luxembourg"},
    };

    /// <summary>
    /// Typed as the non-generic IDictionary, so reads take and return object. The indexer returns
    /// null for a missing key, or for a key that is not an AppointmentStatus, instead of throwing,
    /// and the result needs a cast to string. Nine statuses have titles here.
    /// </summary>
    public static readonly IDictionary AppointmentStatusTitle = new Dictionary<AppointmentStatus, string>
    {
        { AppointmentStatus.Available, "Libre" },
        { AppointmentStatus.Cancelled, "Annulé" },
        { AppointmentStatus.Confirmed, "Confirmé" },
        { AppointmentStatus.NotConfirmed, "Refusé" },
        { AppointmentStatus.ToBeCancelled, "À annuler" },
        { AppointmentStatus.ToBeConfirmed, "À confirmer" },
        { AppointmentStatus.Absent, "Absent" },
        { AppointmentStatus.Present, "Présent" },
        { AppointmentStatus.InWaitingRoow, "En salle d'attente" },
    };

    /// <summary>
    /// Short French title per NotificationType, with no placeholders. Some titles repeat:
    /// AppointmentSmsMessage and SmsMessage both give "Message SMS", and PatientFileDeleted and
    /// FileDeleted both give "Document supprimé". A title alone therefore does not identify the
    /// type.
    /// </summary>
    public static readonly Dictionary<NotificationType, string> NotificationTypeToTitle = new Dictionary<NotificationType, string>
    {
        { NotificationType.NewAppointment, "Nouveau rendez-vous" },
        { NotificationType.NewAppointmentToConfirm, "Nouveau rendez-vous (à confirmer)" },
        { NotificationType.AppointmentCanceled, "Annulation" },
        { NotificationType.AppointmentConfirmed, "Confirmation" },
        { NotificationType.AppointmentCancellationConfirmed, "Annulation confirmée" },
        { NotificationType.AppointmentToCancel, "Annulation à confirmer" },
        { NotificationType.AppointmentNotConfirmed, "Rendez-vous non accepté" },
        { NotificationType.NewLocalPatient, "Création fiche" },
        { NotificationType.NewOnlinePatientRelation, "Nouveau patient en ligne" },
        { NotificationType.NewPatientInQueueList, "Liste d'attente" },
        { NotificationType.Message, "Message" },
        { NotificationType.PatientAccountCreated, "Compte créé" },
        { NotificationType.AppointmentMoved, "Rendez-vous déplacé" },
        { NotificationType.Note, "Note" },
        { NotificationType.PatientArchived, "Patient archivé" },
        { NotificationType.PatientUnarchived, "Patient désarchivé" },
        { NotificationType.SmsReminderLaunched, "Rappel SMS" },
        { NotificationType.SmsPatientCanConfirmLaunched, "Proposition de RDV par SMS" },
        { NotificationType.AppointmentSmsMessage, "Message SMS" },
        { NotificationType.SmsNotSent, "SMS non envoyé" },
        { NotificationType.SmsMessage, "Message SMS" },
        { NotificationType.RemovePatientFromQueueList, "Retrait liste d'attente" },
        { NotificationType.NewPatientFile, "Nouveau document" },
        { NotificationType.NewFile, "Nouveau document personnel" },
        { NotificationType.PatientFileDeleted, "Document supprimé" },
        { NotificationType.FileDeleted, "Document supprimé" },
        { NotificationType.DocumentRequest, "Demande de document" },
        { NotificationType.PatientDeleted, "Patient supprimé" },
        { NotificationType.MailSummary, "Mail récapitulatif" },
        { NotificationType.AppointmentDeleted, "Rendez-vous supprimé" },
        { NotificationType.SmsInvitation, "Invitation par SMS" },
        { NotificationType.SmsCancelation, "Annulation par SMS" },
        { NotificationType.AppointmentReset, "Rendez-vous remis" },
        { NotificationType.SmsSummary, "Sms récapitulatif" },
        { NotificationType.NewFreeBooking, "Nouvelle réservation libre" },
        { NotificationType.PatientLinked, "Nouvelle relation" },
        { NotificationType.PatientUnlinked, "Relation supprimée" },
        { NotificationType.SmsMoved, "SMS Rendez-vous déplacé" },
        { NotificationType.AppointmentPatientInWaitingRoom, "Patient en salle d'attente" },
        { NotificationType.AppointmentPresent, "Patient en soin"},
        { NotificationType.AppointmentAbsent, "Patient absent"},
    };

    /// <summary>
    /// Short subtitle templates with indexed placeholders. An entry may use {0}, {1}, both or
    /// neither. An empty string is a stored value, so the lookup succeeds and yields no text. Trace
    /// under string.Format: PatientArchived "{1} le {0}" with arguments ("D", "N") gives "N le D".
    /// </summary>
    public static readonly Dictionary<NotificationType, string> NotificationTypeToDescription = new Dictionary<NotificationType, string>
    {
        { NotificationType.NewAppointment, "le {0}" },
        { NotificationType.NewAppointmentToConfirm, "le {0}" },
        { NotificationType.AppointmentCanceled, "le {0}" },
        { NotificationType.AppointmentConfirmed, "le {0}" },
        { NotificationType.AppointmentCancellationConfirmed, "le {0}" },
        { NotificationType.AppointmentToCancel, "le {0}" },
        { NotificationType.AppointmentNotConfirmed, "le {0}" },
        { NotificationType.NewLocalPatient, "{1}" },
        { NotificationType.NewOnlinePatientRelation, "{1}" },
        { NotificationType.NewPatientInQueueList, "{1}" },
        { NotificationType.Message, "{1}" },
        { NotificationType.PatientAccountCreated, "{1}" },
        { NotificationType.AppointmentMoved, "au {0}" },
        { NotificationType.Note, "le {0}" },
        { NotificationType.PatientArchived, "{1} le {0}" },
        { NotificationType.PatientUnarchived, "{1} le {0}" },
        { NotificationType.SmsReminderLaunched, "le {0} à {1}" },
        { NotificationType.SmsPatientCanConfirmLaunched, "le {0} à {1}" },
        { NotificationType.SmsMessage, "le {0} à {1}" },
        { NotificationType.SmsNotSent, "le {0} à {1}" },
        { NotificationType.RemovePatientFromQueueList, "{1}" },
        { NotificationType.NewPatientFile, "Pour {1}" },
        { NotificationType.NewFile, "" },
        { NotificationType.PatientFileDeleted, "" },
        { NotificationType.FileDeleted, "" },
        { NotificationType.DocumentRequest, "" },
        { NotificationType.PatientDeleted, "" },
        { NotificationType.MailSummary, "" },
        { NotificationType.AppointmentDeleted, "" },
        { NotificationType.SmsInvitation, "" },
        { NotificationType.SmsCancelation, "" },
        { NotificationType.AppointmentReset, "" },
        { NotificationType.SmsSummary, "" },
        { NotificationType.NewFreeBooking, "" },
        { NotificationType.PatientLinked, "" },
        { NotificationType.PatientUnlinked, "" },
        { NotificationType.SmsMoved, "" },
        { NotificationType.AppointmentPatientInWaitingRoom, "" },
        { NotificationType.AppointmentPresent, "" },
        { NotificationType.AppointmentAbsent, "" },
    };

    /// <summary>
    /// Full sentences for the case the field name gives. Indices keep the roles they have in the
    /// short tables: {0} follows date wording ("le", "du", "au"), {1} sits next to the other
    /// party's name, and {2} carries further text, e.g. after "Raison : ". Under string.Format
    /// unused arguments are ignored, but an index at or past the argument count throws
    /// FormatException. DocumentRequest therefore needs three arguments even where {2} is empty.
    /// </summary>
    public static readonly Dictionary<NotificationType, string> NotificationTypePhysicianViewPhysicianAuthor = new Dictionary<NotificationType, string>
    {
        { NotificationType.NewAppointment, "Vous avez ajouté un rendez-vous avec {1} le {0}." },
        { NotificationType.NewAppointmentToConfirm, "Vous avez ajouté un rendez-vous (non confirmé) avec {1} le {0}." },
        { NotificationType.AppointmentCanceled, "Vous avez annulé le rendez-vous du {0} avec {1}." },
        { NotificationType.AppointmentConfirmed, "Vous avez confirmé le rendez-vous du {0} avec {1}." },
        { NotificationType.AppointmentCancellationConfirmed, "Vous avez confirmé l'annulation du rendez-vous du {0} avec {1}." },
        { NotificationType.AppointmentToCancel, "Vous avez annulé le rendez-vous du {0} avec {1}. Confirmation requise." },
        { NotificationType.AppointmentNotConfirmed, "Vous avez rejeté la demande de rendez-vous du {0} avec {1}" },
        { NotificationType.NewLocalPatient, "Vous avez ajouté un nouveau patient {1} à votre patientèle." },
        { NotificationType.NewOnlinePatientRelation, "Vous avez rajouté un nouveau patient en ligne {1}." },
        { NotificationType.NewPatientInQueueList, "Vous avez mis le patient {1} sur liste d'attente." },
        { NotificationType.Message, "Vous avez envoyé un message à {1}." },
        { NotificationType.PatientAccountCreated, "Vous avez créé un compte à {1}." },
        { NotificationType.AppointmentMoved, "Vous avez déplacé un rendez-vous avec {1} au {0}" },
        { NotificationType.Note, "Vous avez ajouté une note" },
        { NotificationType.PatientArchived, "Vous avez archivé {1}." },
        { NotificationType.PatientUnarchived, "Vous avez désarchivé {1}." },
        { NotificationType.SmsReminderLaunched, "Un rappel SMS a été envoyé à {1} pour le rendez-vous du {0}." },
        { NotificationType.SmsPatientCanConfirmLaunched, "Vous avez envoyé un SMS afin de proposer le rendez-vous du {0} à {1}." },
        { NotificationType.AppointmentSmsMessage, "À {1} : {2}" },
        { NotificationType.SmsNotSent, "Raison : {2}" },
        { NotificationType.SmsMessage, "À {1} : {2}" },
        { NotificationType.RemovePatientFromQueueList, "Vous avez retiré le patient {1} de votre liste d'attente." },
        { NotificationType.NewPatientFile, "Vous avez ajouté un nouveau document pour {1}" },
        { NotificationType.NewFile, "Vous avez ajouté un nouveau document personnel" },
        { NotificationType.PatientFileDeleted, "Vous avez supprimé un document de {1}." },
        { NotificationType.FileDeleted, "Vous avez supprimé un de vos documents" },
        { NotificationType.DocumentRequest, "Vous avez demandé un document à {1}. {2}" },
        { NotificationType.PatientDeleted, "Vous avez supprimé un patient. {1}" },
        { NotificationType.MailSummary, "Vous avez envoyé un mail récapitulatif à {2}" },
        { NotificationType.AppointmentDeleted, "Vous avez supprimé le rendez-vous du {0} avec {1}." },
        { NotificationType.SmsInvitation, "Vous avez invité {1} pas SMS à créer un compte en ligne." },
        { NotificationType.SmsCancelation, "Vous avez informé par SMS l'annulation du rdv du {0} avec {1}." },
        { NotificationType.AppointmentReset, "Vous avez remis le rendez-vous du {0} avec {1}." },
        { NotificationType.SmsSummary, "Vous avez envoyé un sms récapitulatif à {1}" },
        { NotificationType.NewFreeBooking, "Vous avez ajouté un rendez-vous avec {1} le {0}." },
        { NotificationType.PatientLinked, "{1} peut prendre des rendez-vous pour {2}" },
        { NotificationType.PatientUnlinked, "{1} ne peut plus prendre de rendez-vous pour {2}" },
        { NotificationType.SmsMoved, "Vous avez informé par SMS le déplacement du rdv du {0} avec {1}." },
        { NotificationType.AppointmentPatientInWaitingRoom, "{1} est arrivé pour sa séance du {0}." },
        { NotificationType.AppointmentPresent, "{1} est marqué présent pour sa séance du {0}." },
        { NotificationType.AppointmentAbsent, "{1} ne s'est pas présenté à sa séance  du {0}." },
    };
    
    /// <summary>
    /// Sentences for private appointments. The appointment entries use only {0} and name no
    /// patient. PatientArchived, PatientUnarchived, DocumentRequest and the SMS entries still use
    /// {1}, and NewPatientFile, NewFile and SmsNotSent use {2}. The argument order must therefore
    /// match the other sentence tables. Several later entries are fixed labels with no
    /// placeholders.
    /// </summary>
    public static readonly Dictionary<NotificationType, string> NotificationPrivatePhysicianAuthor = new()
    {
        { NotificationType.NewAppointment, "Vous avez ajouté un rendez-vous privé le {0}." },
        { NotificationType.NewAppointmentToConfirm, "Vous avez ajouté un rendez-vous privé (non confirmé) le {0}." },
        { NotificationType.AppointmentCanceled, "Vous avez annulé votre rendez-vous privé du {0}." },
        { NotificationType.AppointmentConfirmed, "Vous avez confirmé votre rendez-vous privé du {0}." },
        { NotificationType.AppointmentCancellationConfirmed, "Vous avez confirmé l'annulation de votre rendez-vous privé du {0}." },
        { NotificationType.AppointmentToCancel, "Vous avez annulé votre rendez-vous privé du {0}. Confirmation requise." },
        { NotificationType.AppointmentNotConfirmed, "Vous avez annulé votre rendez-vous privé du {0}" },
        { NotificationType.NewLocalPatient, "Vous avez ajouté un nouveau patient à votre patientèle." },
        { NotificationType.NewOnlinePatientRelation, "Vous avez rajouté un nouveau patient en ligne." },
        { NotificationType.NewPatientInQueueList, "Vous avez mis le patient sur liste d'attente." },
        { NotificationType.Message, "Vous avez envoyé un message." },
        { NotificationType.PatientAccountCreated, "Vous avez créé un compte." },
        { NotificationType.AppointmentMoved, "Vous avez déplacé votre rendez-vous privé au {0}" },
        { NotificationType.Note, "Vous avez ajouté une note" },
        { NotificationType.PatientArchived, "Vous avez archivé {1}." },
        { NotificationType.PatientUnarchived, "Vous avez désarchivé {1}." },
        { NotificationType.SmsReminderLaunched, "La plateforme a envoyé un SMS de rappel à {1}." },
        { NotificationType.SmsPatientCanConfirmLaunched, "La plateforme a envoyé un SMS afin de proposer le rendez-vous à {1}." },
        { NotificationType.AppointmentSmsMessage, "Vous avez reçu un message SMS de {1}" },
        { NotificationType.SmsNotSent, "Raison : {2}" },
        { NotificationType.SmsMessage, "Vous avez reçu un message SMS de {1}" },
        { NotificationType.RemovePatientFromQueueList, "Vous avez mis le patient sur liste d'attente." },
        { NotificationType.NewPatientFile, "Vous avez ajouté un nouveau document à votre rendez-vous privé. {2}" },
        { NotificationType.NewFile, "Vous avez ajouté un nouveau document. {2}" },
        { NotificationType.PatientFileDeleted, "Vous avez ajouté supprimé document pour votre rendez-vous privé" },
        { NotificationType.FileDeleted, "Vous avez ajouté supprimé document pour votre rendez-vous privé" },
        { NotificationType.DocumentRequest, "Vous avez demandé un document à {1}." },
        { NotificationType.PatientDeleted, "Patient supprimé" },
        { NotificationType.MailSummary, "Mail récapitulatif" },
        { NotificationType.AppointmentDeleted, "Rendez-vous supprimé" },
        { NotificationType.SmsInvitation, "Rendez-vous supprimé" },
        { NotificationType.SmsCancelation, "Rendez-vous supprimé" },
        { NotificationType.AppointmentReset, "Votre praticien a remis votre rendez-vous" },
        { NotificationType.SmsSummary, "SMS récapitulatif" },
        { NotificationType.NewFreeBooking, "Vous avez ajouté un rendez-vous privé le {0}." },
        { NotificationType.PatientLinked, "Nouvelle relation" },
        { NotificationType.PatientUnlinked, "Relation supprimée" },
        { NotificationType.SmsMoved, "Rendez-vous déplacé" },
        { NotificationType.AppointmentPatientInWaitingRoom, "Patient en salle d'attente" },
        { NotificationType.AppointmentPresent, "Rdv présent" },
        { NotificationType.AppointmentAbsent, "Rdv absent" },
    };

    /// <summary>
    /// Sentences in which {1} is the acting party in most entries. PatientAccountCreated and
    /// AppointmentMoved map to empty strings, so the lookup succeeds but yields no text. The
    /// cancellation entries append {2}: AppointmentCanceled with ("D", "N", "") formats to "N a
    /// annulé le rendez-vous du D. " with a trailing space.
    /// </summary>
    public static readonly Dictionary<NotificationType, string> NotificationTypePhysicianViewPatientAuthor = new Dictionary<NotificationType, string>
    {
        { NotificationType.NewAppointment, "{1} a ajouté un nouveau rendez-vous le {0}. (confirmé automatiquement pour ce patient)" },
        { NotificationType.NewAppointmentToConfirm, "{1} a ajouté un rendez-vous non confirmé le {0}." },
        { NotificationType.AppointmentConfirmed, "{1} a confirmé le rendez-vous du {0}." },
        { NotificationType.AppointmentCanceled, "{1} a annulé le rendez-vous du {0}. {2}" },
        { NotificationType.AppointmentCancellationConfirmed, "{1} a confirmé l'annulation du rendez-vous du {0}." },
        { NotificationType.AppointmentToCancel, "{1} a annulé le rendez-vous du {0}. Confirmez l'annulation. {2}" },
        { NotificationType.AppointmentNotConfirmed, "{1} a décliné la demande de rendez-vous le {0}" },
        { NotificationType.NewLocalPatient, "Vous avez un nouveau patient {1}." },
        { NotificationType.NewOnlinePatientRelation, "Un nouveau patient ({1}) s'est mis en relation avec vous." },
        { NotificationType.NewPatientInQueueList, "Un nouveau patient {1} s'est mis sur liste d'attente." },
        { NotificationType.Message, "{1} vous a envoyé un message." },
        { NotificationType.PatientAccountCreated, "" },
        { NotificationType.AppointmentMoved, "" },
        { NotificationType.Note, "{1} a ajouté une note" },
        { NotificationType.PatientArchived, "Archivé." },
        { NotificationType.PatientUnarchived, "Désarchivé." },
        { NotificationType.SmsReminderLaunched, "La plateforme a envoyé un SMS de rappel à {1}." },
        { NotificationType.SmsPatientCanConfirmLaunched, "La plateforme a envoyé un SMS afin de proposer le rendez-vous à {1}." },
        { NotificationType.AppointmentSmsMessage, "De {1} (rdv du {0}) : {2}" },
        { NotificationType.SmsNotSent, "Raison : {2}" },
        { NotificationType.SmsMessage, "De {1} : {2}" },
        { NotificationType.RemovePatientFromQueueList, "{1} s'est retiré de la liste d'attente." },
        { NotificationType.NewPatientFile, "{1} vous a envoyé un nouveau document." },
        { NotificationType.NewFile, "Vous avez ajouté un nouveau document" },
        { NotificationType.PatientFileDeleted, "{1} a supprimé un document." },
        { NotificationType.FileDeleted, "{1} a supprimé un de vos documents." },
        { NotificationType.DocumentRequest, "Vous avez demandé un document à {1}. {2}" },
        { NotificationType.PatientDeleted, "Patient supprimé" },
        { NotificationType.MailSummary, "Mail récapitulatif" },
        { NotificationType.AppointmentDeleted, "Rendez-vous supprimé" },
        { NotificationType.SmsInvitation, "Rendez-vous supprimé" },
        { NotificationType.SmsCancelation, "Rendez-vous supprimé" },
        { NotificationType.AppointmentReset, "Rendez-vous remis" },
        { NotificationType.SmsSummary, "SMS récapitulatif" },
        { NotificationType.NewFreeBooking, "{1} a ajouté un nouveau rendez-vous le {0}. (Réservation libre)" },
        { NotificationType.PatientLinked, "{1} peut prendre des rendez-vous pour {2}" },
        { NotificationType.PatientUnlinked, "{1} ne peut plus prendre de rendez-vous pour {2}" },
        { NotificationType.SmsMoved, "Rendez-vous déplacé" },
        { NotificationType.AppointmentPatientInWaitingRoom, "Patient en salle d'attente" },
        { NotificationType.AppointmentPresent, "Rdv présent" },
        { NotificationType.AppointmentAbsent, "Rdv absent" },
    };

    /// <summary>
    /// AwesomeCharV6 glyph per NotificationType. Several types share a glyph: NewAppointment,
    /// NewAppointmentToConfirm and NewFreeBooking all use CalendarPlus, and Message,
    /// AppointmentSmsMessage, SmsMessage and SmsMoved all use Message. The icon alone does not tell
    /// these apart.
    /// </summary>
    public static readonly Dictionary<NotificationType, AwesomeCharV6> NotificationTypeIconChar = new Dictionary<NotificationType, AwesomeCharV6>
    {
        { NotificationType.NewAppointment, AwesomeCharV6.CalendarPlus },
        { NotificationType.NewAppointmentToConfirm, AwesomeCharV6.CalendarPlus },
        { NotificationType.AppointmentConfirmed, AwesomeCharV6.Check },
        { NotificationType.AppointmentCanceled, AwesomeCharV6.CalendarTimes },
        { NotificationType.AppointmentCancellationConfirmed, AwesomeCharV6.CalendarTimes },
        { NotificationType.AppointmentToCancel, AwesomeCharV6.CalendarTimes },
        { NotificationType.AppointmentNotConfirmed, AwesomeCharV6.CalendarXmark },
        { NotificationType.NewLocalPatient, AwesomeCharV6.UserPlus },
        { NotificationType.NewOnlinePatientRelation, AwesomeCharV6.UserPlus },
        { NotificationType.NewPatientInQueueList, AwesomeCharV6.UserGroup },
        { NotificationType.Message, AwesomeCharV6.Message },
        { NotificationType.PatientAccountCreated, AwesomeCharV6.TabletScreenButton },
        { NotificationType.AppointmentMoved, AwesomeCharV6.Retweet },
        { NotificationType.Note, AwesomeCharV6.Note },
        { NotificationType.PatientArchived, AwesomeCharV6.AddressCard },
        { NotificationType.PatientUnarchived, AwesomeCharV6.GetPocket },
        { NotificationType.SmsReminderLaunched, AwesomeCharV6.Bell },
        { NotificationType.SmsPatientCanConfirmLaunched, AwesomeCharV6.MobileRetro },
        { NotificationType.AppointmentSmsMessage, AwesomeCharV6.Message },
        { NotificationType.SmsMessage, AwesomeCharV6.Message },
        { NotificationType.SmsNotSent, AwesomeCharV6.Exclamation },
        { NotificationType.RemovePatientFromQueueList, AwesomeCharV6.UserMinus },
        { NotificationType.NewPatientFile, AwesomeCharV6.FileLines },
        { NotificationType.NewFile, AwesomeCharV6.FileLines },
        { NotificationType.PatientFileDeleted, AwesomeCharV6.FileCircleXmark },
        { NotificationType.FileDeleted, AwesomeCharV6.FileCircleXmark },
        { NotificationType.DocumentRequest, AwesomeCharV6.FileCirclePlus },
        { NotificationType.PatientDeleted, AwesomeCharV6.PersonThroughWindow },
        { NotificationType.MailSummary, AwesomeCharV6.ListCheck },
        { NotificationType.AppointmentDeleted, AwesomeCharV6.CalendarMinus },
        { NotificationType.SmsInvitation, AwesomeCharV6.CircleUser },
        { NotificationType.SmsCancelation, AwesomeCharV6.TriangleExclamation },
        { NotificationType.AppointmentReset, AwesomeCharV6.UserMinus },
        { NotificationType.SmsSummary, AwesomeCharV6.FileWaveform },
        { NotificationType.NewFreeBooking, AwesomeCharV6.CalendarPlus },
        { NotificationType.PatientLinked, AwesomeCharV6.InfoCircle },
        { NotificationType.PatientUnlinked, AwesomeCharV6.PersonWalkingDashedLineArrowRight },
        { NotificationType.SmsMoved, AwesomeCharV6.Message },
        { NotificationType.AppointmentPatientInWaitingRoom, AwesomeCharV6.Clock },
        { NotificationType.AppointmentPresent, AwesomeCharV6.HeartPulse },
        { NotificationType.AppointmentAbsent, AwesomeCharV6.PlaneDeparture },
    };
    
    /// <summary>
    /// Each slot-color table from here on projects one string property of each
    /// MaterialTheme.SlotColorsList entry, keyed by its SlotColor. ToDictionary throws
    /// ArgumentException on a repeated SlotColor, which aborts type initialization. The color
    /// methods above read these tables safely despite the later declaration, because the first
    /// static field access runs every initializer first. Values are strings handed to
    /// MaterialTheme.GetColor, not Color objects.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> ConfirmedSlotColors = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.Confirmed);
    
    /// <summary>
    /// Text color for Confirmed, InWaitingRoow and Present, read by AppointmentStatusTextColor only
    /// for non-private slots.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> ConfirmedSlotTextColors = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.ConfirmedText);

    /// <summary>
    /// Background for ToBeConfirmed. A private slot reads this table's Grey entry.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> ToBeConfirmedSlotColors = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.ToBeConfirmed);

    /// <summary>
    /// Text color for ToBeConfirmed on non-private slots. Private ones get black instead.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> ToBeConfirmedSlotTextColors = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.ToBeConfirmedText);

    /// <summary>
    /// Background for ToBeCancelled, read with the Grey key for private slots.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> ToBeCancelledSlotColors = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.ToBeCancelled);

    /// <summary>
    /// Text color for ToBeCancelled on non-private slots.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> ToBeCancelledSlotTextColors = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.ToBeCancelledText);
    
    /// <summary>
    /// Background for NotConfirmed, Cancelled and Absent. Private slots read the Grey entry.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> CancelledSlotColors = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.Cancelled);
    
    /// <summary>
    /// Available property per SlotColor. For Available, AppointmentStatusBackgroundColor returns
    /// GrayColor rather than a value from this table.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> AvailableSlotColors = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.Available);

    /// <summary>
    /// Text color for NotConfirmed, Cancelled and Absent. It is read with the passed color even
    /// when the appointment is private.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> CancelledSlotTextColors = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.CancelledText);

    /// <summary>
    /// Name property per SlotColor, taken from the same list as the color tables.
    /// </summary>
    public static readonly IReadOnlyDictionary<SlotColor, string> SlotColorNames = MaterialTheme.SlotColorsList
        .ToDictionary(x => x.SlotColor, x => x.Name);
    
    /// <summary>
    /// Glyph per FileType. Unknow maps to the generic FileLines glyph, which NewPatientFile and
    /// NewFile notifications also use. A FileType not listed here throws KeyNotFoundException on
    /// indexer lookup.
    /// </summary>
    public static readonly Dictionary<FileType, AwesomeCharV6> FileIcons = new()
    {
        { FileType.Unknow, AwesomeCharV6.FileLines },
        { FileType.Archive, AwesomeCharV6.FileZipper },
        { FileType.Audio, AwesomeCharV6.FileAudio},
        { FileType.Calendar, AwesomeCharV6.CalendarDay },
        { FileType.Code, AwesomeCharV6.FileCode},
        { FileType.Excel, AwesomeCharV6.FileExcel },
        { FileType.Image, AwesomeCharV6.FileImage},
        { FileType.PowerPoint, AwesomeCharV6.FilePowerpoint },
        { FileType.Pdf, AwesomeCharV6.FilePdf },
        { FileType.Text, AwesomeCharV6.FileTextLines },
        { FileType.Video, AwesomeCharV6.FileVideo },
        { FileType.Word, AwesomeCharV6.FileWord },
    };

    /// <summary>
    /// Glyph per SlotIcon. The key is the slot's stored choice and the value is the glyph drawn,
    /// and the two names need not match: Times draws CalendarXmark, AddressCard draws IdCard and
    /// Filetext draws FileLines. When changing what a key shows, edit the value here rather than
    /// renaming the key.
    /// </summary>
    public static readonly Dictionary<SlotIcon, AwesomeCharV6> SlotIcons = new()
    {
        { SlotIcon.Check, AwesomeCharV6.Check },
        { SlotIcon.Times, AwesomeCharV6.CalendarXmark },
        { SlotIcon.Flag, AwesomeCharV6.Flag },
        { SlotIcon.Bell, AwesomeCharV6.Bell},
        { SlotIcon.Phone, AwesomeCharV6.Phone},
        { SlotIcon.Exclamation, AwesomeCharV6.Exclamation},
        { SlotIcon.Filetext, AwesomeCharV6.FileLines},
        { SlotIcon.Book, AwesomeCharV6.Book},
        { SlotIcon.Calendar, AwesomeCharV6.CalendarDay},
        { SlotIcon.AddressCard, AwesomeCharV6.IdCard},
        { SlotIcon.CreditCard, AwesomeCharV6.CreditCard},
        { SlotIcon.Play, AwesomeCharV6.Music},
        { SlotIcon.Stop, AwesomeCharV6.Stop},
        { SlotIcon.Refresh, AwesomeCharV6.UserMinus},
        { SlotIcon.Female, AwesomeCharV6.Venus},
        { SlotIcon.Male, AwesomeCharV6.Mars},
        { SlotIcon.Heart, AwesomeCharV6.Heart},
        { SlotIcon.Ambulance, AwesomeCharV6.Ambulance},
        { SlotIcon.HSquare, AwesomeCharV6.HSquare},
        { SlotIcon.Deafness, AwesomeCharV6.Deaf},
        { SlotIcon.Blind, AwesomeCharV6.Blind},
        { SlotIcon.Wheelchair, AwesomeCharV6.Wheelchair},
        { SlotIcon.Euro, AwesomeCharV6.Euro},
        { SlotIcon.Birthday, AwesomeCharV6.Birthday},
        { SlotIcon.ThumbsUp, AwesomeCharV6.ThumbsUp},
        { SlotIcon.ThumbsDown, AwesomeCharV6.ThumbsDown},
        { SlotIcon.Plane, AwesomeCharV6.Plane},
        { SlotIcon.Football, AwesomeCharV6.Football},
        { SlotIcon.Star, AwesomeCharV6.Star},
    };
}
