/*
 * Builds a French sentence for a NotificationModel from a format template. The template depends on
 * who wrote the notification and on whether it is tied to a patient. It is filled with the
 * appointment date, the patient's name and the quoted message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Microsoft.Maui.Controls;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Converters;

public class NotificationDescriptionAuthorConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        if( value is not NotificationModel notification )
            return string.Empty;
        var patient = notification.Patient;
        var patient_text = patient == null ? string.Empty : $"{patient.LastName} {patient.FirstName}";
        // Uses the fixed French culture field, not the binding culture: 3 March at 14:05 gives "3
        // mars à 14:05".
        var date = notification.AppointmentDate == null
            ? string.Empty
            : notification.AppointmentDate.Value.ToString( "d MMMM à H:mm", CultureInfo );
        Dictionary<NotificationType, string> dicoToUse;
        // Patient-authored notifications use one table. Physician-authored ones use the patient
        // table when PatientId is set and the private table otherwise.
        if( notification.NotificationAuthor == NotificationAuthor.Patient )
            dicoToUse = Dictionaries.NotificationTypePhysicianViewPatientAuthor;
        else
            dicoToUse = notification.PatientId.HasValue
                ? Dictionaries.NotificationTypePhysicianViewPhysicianAuthor
                : Dictionaries.NotificationPrivatePhysicianAuthor;
        if( dicoToUse.TryGetValue( notification.NotificationType, out var notificationTypeToDescription ) )
        {
            // An empty message stays null, so placeholder {2} renders as nothing; otherwise it is
            // wrapped in double quotes.
            string? message = null;
            if( !string.IsNullOrEmpty( notification.Message ) )
                message = $"\"{notification.Message}\"";
            return string.Format( notificationTypeToDescription, date, patient_text, message );
        }

        // Types missing from the chosen table, like non-notification values, give an empty string.
        return string.Empty;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }

    private static readonly CultureInfo CultureInfo = new("FR-fr");
}
