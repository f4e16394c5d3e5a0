/*
 * A prestation complement with eight DataMapping-indexed fields, 0 to 7, starting with
 * NumeroPrestation. DateInstallation, Puissance and ZoneImplantation are plain strings, so this
 * class neither formats nor checks them. DisciplinePrestations and ModeTraitement are enum-typed.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;

namespace LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;

internal class ComplementPrestationDmtMtOuTelemedecine
{
    [DataMapping(0)]
    public int NumeroPrestation { get; set; }

    [DataMapping(1)]
    public DisciplinePrestations DisciplinePrestations { get; set; }

    [DataMapping(2)]
    public ModeTraitement ModeTraitement { get; set; }

    [DataMapping(3)]
    public int IdentificationAppareillage { get; set; }

    [DataMapping(4)]
    public string DateInstallation { get; set; }

    [DataMapping(5)]
    public string Puissance { get; set; }

    [DataMapping(6)]
    public string ZoneImplantation { get; set; }

    [DataMapping(7)]
    public int NumeroOrdreExament { get; set; }
}
