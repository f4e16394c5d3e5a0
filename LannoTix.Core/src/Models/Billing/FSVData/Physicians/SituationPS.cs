/*
 * Holds one practice situation of a practitioner as twenty-one indexed values from 0 to 20, plus
 * three helpers. IsCarteFournisseur flags the situation by checking five of those values. ToString
 * gives a French label for the practice mode.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using Calnotia.Billing.Models.Enums;

namespace LannoTix.Core.Models.Billing.FSVData.Physicians;

internal class SituationPS
{
    /// <summary>
    /// The only member here tagged DataType.Binary.
    /// </summary>
    [DataMapping(0, DataType = DataType.Binary)]
    public byte SituationFacturation { get; set; }
    
    [DataMapping(1)]
    public ModeExercice ModeExercice { get; set; }
    
    [DataMapping(2)]
    public ushort StatutExercice { get; set; }
    
    [DataMapping(3)]
    public SecteurActivite SecteurActivite { get; set; }
    
    [DataMapping(4)]
    public TypeIdentificationStructure TypeStructure { get; set; }
    
    [DataMapping(5)]
    public string IdentificationStructure { get; set; }
    
    [DataMapping(6)]
    public int CleIdentificationStructure { get; set; }
    
    [DataMapping(7)]
    public string RaisonSocialeStructure { get; set; }
    
    [DataMapping(8)]
    public string IdentificationFacturation { get; set; }
    
    [DataMapping(9)]
    public byte CleFacturation { get; set; }
    
    [DataMapping(10)]
    public string IdentificationPSRemplacant { get; set; }
    
    [DataMapping(11)]
    public byte ClePSRemplacant { get; set; }
    
    [DataMapping(12)]
    public CodeConventionnel CodeConventionnel { get; set; }
    
    [DataMapping(13)]
    public CodeSpecialite CodeSpecialite { get; set; }
    
    [DataMapping(14)]
    public ushort CodeZoneTarifaire { get; set; }
    
    /// <summary>
    /// The only member here given a Length of 2.
    /// </summary>
    [DataMapping(15, Length = 2)]
    public CodeZoneIK CodeZoneIK { get; set; }
    
    [DataMapping(16)]
    public CodeAgrement CodeAgrement1 { get; set; }
    
    [DataMapping(17)]
    public byte CodeAgrement2 { get; set; }
    
    [DataMapping(18)]
    public byte CodeAgrement3 { get; set; }
    
    [DataMapping(19)]
    public byte HabiliteSignatureFacture { get; set; }
    
    [DataMapping(20)]
    public byte HabiliteSignatureLot { get; set; }

    /// <summary>
    /// Returns false for every instance and reads no field.
    /// </summary>
    public bool IsCentreDeSante()
    {
        return false;
    }
    
    public bool IsCarteFournisseur()
    {
        // Returns true as soon as any one of the five tests holds. For example, CodeZoneTarifaire
        // 99 gives true whatever the other fields hold. CodeZoneIK matches when its underlying
        // value is 99 or 9.
        return CodeConventionnel == CodeConventionnel.Test
               || CodeSpecialite == CodeSpecialite.Test
               || CodeZoneTarifaire == 99
               || CodeZoneIK == (CodeZoneIK)99
               || CodeZoneIK == (CodeZoneIK)9;
    }

    public override string ToString()
    {
        // Four ModeExercice values map to accented labels. Any other value falls back to
        // object.ToString, which yields the full type name.
        return ModeExercice switch
        {
            ModeExercice.Liberal => "Libéral",
            ModeExercice.Salarie => "Salarié",
            ModeExercice.Remplacant => "Remplaçant",
            ModeExercice.Benevole => "Bénévole",
            _ => base.ToString()
        };
    }
}
