/*
 * Carries the executing practitioner's details for one prestation as ten DataMapping-indexed
 * fields. The two-argument constructor copies the billing identification, key, speciality, tariff
 * zone, practice mode and convention code from a SituationPS. It takes the national identifier,
 * its key and the name from the InfoPS holder's TitulairePS. Neither constructor sets
 * NumeroPrestation, so it stays 0 until the caller assigns it.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using LannoTix.Core.Models.Billing.FSVData.Physicians;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class ComplementPrestationExecutant
{
    /// <summary>
    /// Leaves every property at its default: null strings and zero numbers and enums.
    /// </summary>
    public ComplementPrestationExecutant()
    {
        
    }

    /// <summary>
    /// infoPS, situationPS and infoPS.TitulairePS must all be non-null, because each one is
    /// dereferenced directly.
    /// </summary>
    public ComplementPrestationExecutant(InfoPS infoPS, SituationPS situationPS)
    {
        NumeroIdentification = situationPS.IdentificationFacturation;
        CleFacturation = situationPS.CleFacturation;
        CodeSpecialite = situationPS.CodeSpecialite;
        CodeZoneTarifaire = situationPS.CodeZoneTarifaire;
        ModeExercice = situationPS.ModeExercice;
        CodeConventionnel = situationPS.CodeConventionnel;

        var identite = infoPS.TitulairePS;
        NumeroIdentificationNational = identite.NumeroIdentificationNational;
        CleNumeroIdentificationNational = identite.CleNumeroIdentificationNational;
        NomPS = identite.NomPS;
    }

    [DataMapping(0)]
    public int NumeroPrestation { get; set; }

    [DataMapping(1)]
    public string NumeroIdentification { get; set; }

    [DataMapping(2)]
    public byte CleFacturation { get; set; }

    [DataMapping(3)]
    public Calnotia.Billing.Models.Enums.CodeSpecialite CodeSpecialite { get; set; }

    [DataMapping(4)]
    public ushort CodeZoneTarifaire { get; set; }

    [DataMapping(5)]
    public ModeExercice ModeExercice { get; set; }

    [DataMapping(6)]
    public CodeConventionnel CodeConventionnel { get; set; }

    [DataMapping(7)]
    public string NumeroIdentificationNational { get; set; }

    [DataMapping(8)]
    public byte CleNumeroIdentificationNational { get; set; }

    [DataMapping(9)]
    public string NomPS { get; set; }

}
