/*
 * Checks RGInformationPrestation's prescriber rules and its NIR key test. The tests use a minimal
 * IPrescriber whose default RPPS, billing number and keys pass, so each test changes only the
 * fields it means to break.
 */
using Calnotia.Billing.Interfaces;
using Calnotia.Billing.Models.Enums;
using Calnotia.Billing.RG;
using Xunit;

namespace Calnotia.Billing.Tests;

public class PrescriberValidationTests
{
    private class Prescriber : IPrescriber
    {
        public int Id { get; set; }
        public string LastName { get; set; } = "";
        public string FirstName { get; set; } = "";
        public string Address { get; set; } = "";
        public string City { get; set; } = "";
        public string ZipCode { get; set; } = "";
        /// <summary>
        /// These defaults, with a CodeExercicePrescripteur set, give no error.
        /// </summary>
        public string Rpps { get; set; } = "10003456789";
        public string CleRPPSPrescripteur { get; set; } = "7";
        public string IdentificationFacturationPrescripteur { get; set; } = "751234567";
        public string CleFacturationPrescripteur { get; set; } = "1";
        public string Phone { get; set; } = "";
        public string Email { get; set; } = "";
        public int Score { get; set; }
        public string? Note { get; set; }
        public string? PhysicianId { get; set; }
        public DateTime CreationDate { get; set; }
        public CodeSpecialite CodeSpecialiteSalarie { get; set; }
        public string? IdentificationStructureSalarie { get; set; }
        public string? IdentificationPrescription { get; set; }
        public CodeExercice? CodeExercicePrescripteur { get; set; }
        public string? CodePrescription { get; set; }
    }

    [Fact]
    public void ValidPrescriberHasNoError()
    {
        // A second RPPS with key 0 passes as well.
        Assert.Empty(RGInformationPrestation.PrescriberValidation(new Prescriber { CodeExercicePrescripteur = CodeExercice.L }));
        Assert.Empty(RGInformationPrestation.PrescriberValidation(new Prescriber { Rpps = "80003456789", CleRPPSPrescripteur = "0", CodeExercicePrescripteur = CodeExercice.L }));
    }

    [Fact]
    public void WrongKeysAndMissingSpecialityAreReported()
    {
        // Three faults at once: an RPPS key changed from the passing 7, a non-digit billing key,
        // and exercise code S with CodeSpecialite.Aucune.
        var errors = RGInformationPrestation.PrescriberValidation(new Prescriber
        {
            CleRPPSPrescripteur = "8",
            CleFacturationPrescripteur = "x",
            CodeExercicePrescripteur = CodeExercice.S,
            CodeSpecialiteSalarie = CodeSpecialite.Aucune,
        });
        // The errors come in this order, billing key before RPPS key before specialty, and
        // Assert.Equal on the arrays checks that order.
        Assert.Equal(new[] { "Clé facturation invalide", "Clé RPPS invalide", "Précisez la spécialité du prescripteur" }, errors);
        // A null prescriber yields one error rather than an exception.
        Assert.Equal(new[] { "Le prescripteur n'est pas défini" }, RGInformationPrestation.PrescriberValidation(null));
    }

    /// <summary>
    /// The same NIR passes with key 91 and fails with 90; a NIR that holds letters is checked too,
    /// and a null key counts as invalid rather than throwing.
    /// </summary>
    [Theory]
    [InlineData("1850578006084", "91", true)]
    [InlineData("1850578006084", "90", false)]
    [InlineData("185052A006084", "35", true)]
    [InlineData("1850578006084", null, false)]
    public void NirKey(string nir, string? key, bool valid)
    {
        Assert.Equal(valid, RGInformationPrestation.IsCleNirValid(nir, key));
    }
}
