using LannoTix.Core.Interfaces.ViewModels;
using LannoTix.Core.Models.Api;
using Newtonsoft.Json;
using System;
using LannoTix.Core.Models.Db;
using SQLite;

namespace LannoTix.Core.Models.Db;

/// <summary>
/// Modele pour les notifications
/// </summary>
public class NotificationModel : ModelBaseApi, IHavePhysicianName
{
    /// <summary>
    /// Identifiant
    /// </summary>
    [JsonProperty(PropertyName = "i")]
    [PrimaryKey]
    public int Id { get; set; }

    /// <summary>
    /// Physician and patient ids use short named keys rather than single letters, unlike the other
    /// models.
    /// </summary>
    [JsonProperty(PropertyName = "phid")]
    public string PhysicianId { get; set; }

    /// <summary>
    /// Null when the notification concerns no patient.
    /// </summary>
    [JsonProperty(PropertyName = "paid")]
    public int? PatientId { get; set; }

    /// <summary>
    /// Patient associé
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public virtual Patient Patient { get; set; }

    /// <summary>
    /// Null when the notification is not about an appointment; Appointment is only filled in memory
    /// from this id.
    /// </summary>
    [JsonProperty(PropertyName = "aid")]
    public int? AppointmentId { get; set; }

    /// <summary>
    /// Message
    /// </summary>
    [JsonProperty(PropertyName = "m")]
    public string Message { get; set; }
    [JsonProperty(PropertyName = "t")]
    public string Title { get; set; }
    [JsonProperty(PropertyName = "d")]
    public string Description { get; set; }

    /// <summary>
    /// Statut de lecture de la notification
    /// </summary>
    [JsonProperty(PropertyName = "r")]
    public bool IsRead { get; set; }

    /// <summary>
    /// Date de création
    /// </summary>
    [JsonProperty(PropertyName = "c")]
    public DateTime CreationDate { get; set; }

    /// <summary>
    /// Date de création du RDV en cas de nouveau RDV
    /// Date du nouveau RDV en cas de changement de date de RDV
    /// Date du RDV passé en cas d'annulation
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public DateTime? AppointmentDate { get; set; }

    /// <summary>
    /// Date de l'ancien RDV en cas de changement de RDV
    /// </summary>
    [JsonProperty(PropertyName = "p")]
    public DateTime? AppointmentPreviousDate { get; set; }

    /// <summary>
    /// Rendez-vous associé
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public Appointment Appointment { get; set; }
    /// <summary>
    /// Retour de cet objet pour pouvoir utiliser la réference à part dans le textblock
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public NotificationModel ThisNotificationModel { get { return this; } }
    /// <summary>
    /// Date à laquelle l'utilisateur consultera la notification
    /// </summary>
    [JsonProperty(PropertyName = "rd")]
    public DateTime? ReadingDate { get; set; }
    /// <summary>
    /// Type de notification
    /// </summary>
    [JsonProperty(PropertyName = "nt")]
    public NotificationType NotificationType { get; set; }
    /// <summary>
    /// Auteur de la notification
    /// </summary>
    [JsonProperty(PropertyName = "au")]
    public NotificationAuthor NotificationAuthor { get; set; }
    /// <summary>
    /// Filled locally for IHavePhysicianName; neither stored nor sent, so it is empty after a fresh
    /// load until set again.
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public string PhysicianName { get; set; }
}
