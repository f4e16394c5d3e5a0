namespace Calnotia.Billing.Models.Enums;

/// from nomenclature_v20211201_RG #3
public enum CodeRegime
{
    /// <summary>
    /// Carte de test 00
    /// </summary>
    CarteDeTest = 0,

    /// <summary>
    /// Régime général 01
    /// </summary>
    RégimeGénéral = 1,

    /// <summary>
    /// MSA 02
    /// </summary>
    MSA = 2,

    /// <summary>
    /// RSI 03
    /// </summary>
    RSI = 3,

    /// <summary>
    /// SNCF 04
    /// </summary>
    SNCF = 4,

    /// <summary>
    /// RATP 05
    /// </summary>
    RATP = 5,

    /// <summary>
    /// ENIM 06
    /// </summary>
    ENIM = 6,

    /// <summary>
    /// CANSSM 07
    /// </summary>
    CANSSM = 7,

    /// <summary>
    /// CNMSS 08
    /// </summary>
    CNMSS = 8,

    /// <summary>
    /// CRPCEN 10
    /// </summary>
    CRPCEN = 10,

    /// <summary>
    /// Régime de l'assemblée nationale 14
    /// </summary>
    RégimeDeLAssembléeNationale = 14,

    /// <summary>
    /// Régime du Sénat 15
    /// </summary>
    RégimeDuSénat = 15,

    /// <summary>
    /// Régime du port autonome de bordeaux 16
    /// </summary>
    RégimeDuPortAutonomeDeBordeaux = 16,

    /// <summary>
    /// CFE 17
    /// </summary>
    CFE = 17,

    /// <summary>
    /// Ministère des anciens combattants 80
    /// </summary>
    MinistèreDesAnciensCombattants1 = 80,

    /// <summary>
    /// CAVIMAC 90
    /// </summary>
    CAVIMAC = 90,

    /// <summary>
    /// MGEN 91
    /// </summary>
    MGEN = 91,

    /// <summary>
    /// LMG 92
    /// </summary>
    LMG = 92,

    /// <summary>
    /// MGP 93
    /// </summary>
    MGP = 93,

    /// <summary>
    /// MFPS 94
    /// </summary>
    MFPS = 94,

    /// <summary>
    /// MNH 95
    /// </summary>
    MNH = 95,

    /// <summary>
    /// HFP 96
    /// </summary>
    HFP = 96,

    /// <summary>
    /// Section locale mutualiste 99
    /// </summary>
    SectionLocaleMutualiste = 99
}
