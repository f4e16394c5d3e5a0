/*
 * Prescriber record holding identity, contact details, practice mode and specialty, plus RPPS and
 * billing identifiers, each paired with a key.
 */
using System;
using Calnotia.Billing.Models.Enums;

namespace Calnotia.Billing.Interfaces;

public interface IPrescriber
{
    int Id { get; set; }
    string LastName { get; set; }
    string FirstName { get; set; }
    string Address { get; set; }
    string City { get; set; }
    string ZipCode { get; set; }
    /// <summary>
    /// PrescriberValidation checks Rpps against CleRPPSPrescripteur, and
    /// IdentificationFacturationPrescripteur against CleFacturationPrescripteur, both with the same
    /// check-digit routine; empty values fail.
    /// </summary>
    string Rpps { get; set; }
    string CleRPPSPrescripteur { get; set; }
    string IdentificationFacturationPrescripteur { get; set; }
    string CleFacturationPrescripteur { get; set; }
    string Phone { get; set; }
    string Email { get; set; }
    int Score { get; set; }
    string? Note { get; set; }
    string? PhysicianId { get; set; }
    DateTime CreationDate { get; set; }
    /// <summary>
    /// Aucune fails validation for salaried or volunteer prescribers.
    /// </summary>
    CodeSpecialite CodeSpecialiteSalarie { get; set; }
    string? IdentificationStructureSalarie { get; set; }
    string? IdentificationPrescription { get; set; }
    /// <summary>
    /// Only S and B trigger the specialty check; null or L skip it.
    /// </summary>
    CodeExercice? CodeExercicePrescripteur { get; set; }
    string? CodePrescription { get; set; }
}
