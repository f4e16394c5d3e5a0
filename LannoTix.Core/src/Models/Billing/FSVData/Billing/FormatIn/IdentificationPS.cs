/*
 * Builds the practitioner identification block from an InfoPS holder and one of its SituationPS
 * entries. Billing identifiers, codes and agreement numbers come from the situation; the names and
 * the national-identifier key come from TitulairePS. FamillePS, TopCentreSante and
 * CodeNormeEchange are fixed constants. The practice mode is mapped to a one-letter
 * ConditionExercice, and the RPPS value may be cut to 10 characters. The single-argument
 * constructor delegates with InfoPS.SelectedSituationPS.
 */
using System;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using LannoTix.Core.Models.Billing.FSVData.Physicians;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class IdentificationPS
{
    public IdentificationPS()
    {
    }

    /// <summary>
    /// Uses whatever SelectedSituationPS holds. If it is null, the delegated constructor throws at
    /// its first situationPS access.
    /// </summary>
    public IdentificationPS(InfoPS infoPS) : this(infoPS, infoPS.SelectedSituationPS)
    {
    }

    public IdentificationPS(InfoPS infoPS, SituationPS situationPS)
    {
        var identite = infoPS.TitulairePS;

        // These three constants are the same for every situation, whatever the InfoPS contains.
        FamillePS = FamillePS.AM;
        TopCentreSante = TopCentreSante.O;
        CodeNormeEchange = CodeNormeEchange.MK;

        NumeroIdentificationFacturationPS = situationPS.IdentificationFacturation;
        CleFacturationPS = situationPS.CleFacturation;

        NomPS = identite.NomPS;
        PrenomPS = identite.PrenomPS;

        CodeConventionnel = situationPS.CodeConventionnel;
        CodeSpecialite = situationPS.CodeSpecialite;
        CodeZoneTarifaire = situationPS.CodeZoneTarifaire;
        CodeZoneIK = situationPS.CodeZoneIK;
        CodeAgrement1 = situationPS.CodeAgrement1;
        CodeAgrement2 = situationPS.CodeAgrement2;
        CodeAgrement3 = situationPS.CodeAgrement3;

        // CleRPPS is copied unchanged, even when the RPPS below is truncated.
        CleRPPS = identite.CleNumeroIdentificationNational;
        
        // Remplacant maps to L just like Liberal, so this block does not distinguish a replacement
        // from a liberal practitioner. Any other ModeExercice value, including an undefined cast,
        // throws ArgumentOutOfRangeException.
        ConditionExercice = situationPS.ModeExercice switch
        {
            ModeExercice.Liberal => ConditionExercice.L,
            ModeExercice.Salarie => ConditionExercice.S,
            ModeExercice.Remplacant => ConditionExercice.L,
            ModeExercice.Benevole => ConditionExercice.B,
            _ => throw new ArgumentOutOfRangeException()
        };

        switch (identite.TypeIdentificationNationale)
        {
            // For the OfficeRpps and Rpps types, an identifier longer than 10 characters keeps
            // only its first 10; an 11-character value, for example, loses its last character.
            // Null, empty or shorter values pass through unchanged, and every other identifier
            // type is copied whole.
            case TypeIdentificationNationale.OfficeRpps or TypeIdentificationNationale.Rpps:
            {
                if (!string.IsNullOrEmpty(identite.NumeroIdentificationNational) && identite.NumeroIdentificationNational.Length > 10)
                    RPPS = identite.NumeroIdentificationNational.Substring(0, 10);
                else
                    RPPS = identite.NumeroIdentificationNational;
                break;
            }
            default:
                RPPS = identite.NumeroIdentificationNational;
                break;
        }
    }

      
    [DataMapping(0)]
    public string NumeroIdentificationFacturationPS { get; set; }

      
    [DataMapping(1)]
    public byte CleFacturationPS { get; set; }

      
    [DataMapping(2)]
    public string NomPS { get; set; }

      
    [DataMapping(3)]
    public string PrenomPS { get; set; }

      
    [DataMapping(4)]
    public CodeConventionnel CodeConventionnel { get; set; }

      
    [DataMapping(5)]
    public Calnotia.Billing.Models.Enums.CodeSpecialite CodeSpecialite { get; set; }

      
    [DataMapping(6)]
    public ushort CodeZoneTarifaire { get; set; }

      
    [DataMapping(7, Length = 2)]
    public CodeZoneIK CodeZoneIK { get; set; }

      
    [DataMapping(8)]
    public CodeAgrement CodeAgrement1 { get; set; }

      
    [DataMapping(9)]
    public byte CodeAgrement2 { get; set; }

      
    [DataMapping(10)]
    public byte CodeAgrement3 { get; set; }

      
    [DataMapping(11, IsEnumByName = true)]
    public ConditionExercice ConditionExercice { get; set; }

      
    [DataMapping(12)]
    public string RPPS { get; set; }

      
    [DataMapping(13)]
    public byte CleRPPS { get; set; }

    /// <summary>
    ///     Code famille de Personnel Soignant , libellé correspondant dans [T56]
    /// </summary>
    [DataMapping(14, IsEnumByName = true)]
    public FamillePS FamillePS { get; set; }

      
    [DataMapping(15, IsEnumByName = true)]
    public TopCentreSante TopCentreSante { get; set; }

      
    [DataMapping(16, IsEnumByName = true)]
    public CodeNormeEchange CodeNormeEchange { get; set; }
}
