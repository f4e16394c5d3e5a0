/*
 * Prescription for one patient, tying a prescriber to dates, appointment counters, status, billing
 * details and place of execution.
 */
using System;
using System.Text.Json.Serialization;
using Calnotia.Billing.Models.Enums;

namespace Calnotia.Billing.Interfaces;

public interface IPrescription
{
    int Id { get; set; }
    DateTime CreationDate { get; set; }
    string Title { get; set; }

    string? Note { get; set; }
    int Icons { get; set; }
    DateTime? LastAppointmentDate { get; set; }
    int AppointmentCount { get; set; }
    string? PhysicianId { get; set; }
    int PatientId { get; set; }

    int? PrescriberId { get; set; }

    /// <summary>
    /// Billing validation reads this prescriber; when it is null, one error is recorded and nothing
    /// else about the prescriber is checked.
    /// </summary>
    IPrescriber Prescriber { get; set; }

    /// <summary>
    /// Ip01 requires it; validation rejects it when it falls after the billing or execution date or
    /// before the birth date.
    /// </summary>
    DateTime? PrescriptionDate { get; set; }
    int? BillReminder { get; set; }
    int? AppointmentMax { get; set; }

    DateTime? Start { get; set; }
    DateTime? End { get; set; }
    bool IsBlocked { get; set; }
    DateTime? LastBillDate { get; set; }
    PrescriptionStatus Status { get; set; }
    string? Quotation { get; set; }
    LieuExecution? Place { get; set; }
    string? PlaceIdentifier { get; set; }
    OriginePrescription? OriginePrescription { get; set; }
}
