/*
 * Bill for one prescription, with creation and billing dates and the appointment-prescription
 * links it covers.
 */
using System;
using System.Collections.Generic;

namespace Calnotia.Billing.Interfaces;

public interface IPrescriptionBill
{
    int Id { get; set; }
    DateTime CreationDate { get; set; }
    DateTime? BillDate { get; set; }
    int PrescriptionId { get; set; }

    IPrescription Prescription { get; set; }

    IEnumerable<IAppointmentPrescription> AppointmentPrescriptions { get; }
}
