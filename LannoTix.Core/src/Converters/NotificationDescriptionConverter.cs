/*
 * Produces a French description of a NotificationModel from its type's template in
 * Dictionaries.NotificationTypeToDescription. {0} receives the appointment date and {1} receives
 * "LastName FirstName".
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Converters;

public class NotificationDescriptionConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        if( value is not NotificationModel notification )
            return string.Empty;
        var patient = notification.Patient;
        // A missing patient or a missing date becomes an empty string, so the format still
        // succeeds.
        var patient_text = patient == null ? string.Empty : $"{patient.LastName} {patient.FirstName}";
        var date = notification.AppointmentDate == null
            ? string.Empty
            : notification.AppointmentDate.Value.ToString( "d MMMM à H:mm", CultureInfo );
        // Non-notification values and types without a template both give an empty string.
        if( Dictionaries.NotificationTypeToDescription.TryGetValue( notification.NotificationType, out var notificationTypeToDescription ) )
            return string.Format( notificationTypeToDescription, date, patient_text );

        return string.Empty;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }

    private static readonly CultureInfo CultureInfo = new("FR-fr");
}
