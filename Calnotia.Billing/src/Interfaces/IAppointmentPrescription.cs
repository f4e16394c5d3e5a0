/*
 * Links one appointment to a prescription, with a count, the optional prescription bill that
 * covers it, a service complement code, a checkup flag and a quotation.
 */
using System;
using System.Text.Json.Serialization;
using Calnotia.Billing.Models.Enums;

namespace Calnotia.Billing.Interfaces;

public interface IAppointmentPrescription
{
    DateTime CreationDate { get; set; }
    int AppointmentId { get; set; }
    int PrescriptionId { get; set; }

    IPrescription Prescription { get; set; }

    int Count { get; set; }
    int? PrescriptionBillId { get; set; }
    IPrescriptionBill PrescriptionBill { get; set; }
    CodeComplementPrestation? Complement { get; set; }
    bool Checkup { get; set; }
    string? Quotation { get; set; }
}
