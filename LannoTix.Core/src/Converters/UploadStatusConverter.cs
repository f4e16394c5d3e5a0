/*
 * Turns a bound upload status into a French label for display; for example,
 * UploadStatus.Transmitted shows as "Envoyé", and a null or non-status value shows an empty
 * string.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Mobile.Core.Models.Enums;

namespace LannoTix.Core.Converters;

/// <summary>
/// Holds no fields, so a single instance can serve many bindings at once.
/// </summary>
public class UploadStatusConverter : IValueConverter
{
    /// <summary>
    /// Non-UploadStatus input shows nothing, while a status without a label throws, so new members
    /// need a label here.
    /// </summary>
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) =>
        value is UploadStatus status ? ( status switch
        {
            UploadStatus.None => "En attente.",
            UploadStatus.Uploading => "Envoi en cours...",
            UploadStatus.Processing => "Traitement en cours...",
            UploadStatus.Transmitted => "Envoyé",
            UploadStatus.Cancelling => "Annulation en cours...",
            UploadStatus.Cancelled => "Annulé",
            UploadStatus.Error => "Erreur",
            UploadStatus.LaterSent => "Envoi plus tard",
            _ => throw new ArgumentOutOfRangeException()
        } ) : string.Empty;

    /// <summary>
    /// Labels are not mapped back to statuses; a two-way binding that writes through this converter
    /// gets NotImplementedException.
    /// </summary>
    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) =>
        throw new NotImplementedException();
}
