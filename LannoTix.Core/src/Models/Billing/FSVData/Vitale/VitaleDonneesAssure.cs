/*
 * Holds the insured-person data group of a Vitale card, each property bound to a DataMapping
 * index; attribute options steer conversion, such as reading enums by name, fixed field lengths
 * and a date format, while Optional marks fields that may be absent.
 */
using Calnotia.Billing.Models.Enums;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Enums;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitaleDonneesAssure
{
	[DataMapping(0, IsEnumByName = true)]
	public TypeCarteVitale TypeCarteVitale { get; set; }

	[DataMapping(1)]
	public string NumeroDeSerie { get; set; }

	/// <summary>
	/// FinValidite stays a string even though a DateTimeFormat is declared for it.
	/// </summary>
	[DataMapping(2, DateTimeFormat = "AAAAMMJJ0000")]
	public string FinValidite { get; set; }

	/// <summary>
	/// Nullable so that an absent optional value can stay null instead of becoming 0.
	/// </summary>
	[DataMapping(3, Occurrence = DataOccurrence.Optional)]
	public byte? Ruf1 { get; set; }

	[DataMapping(4, Occurrence = DataOccurrence.Optional)]
	public string Ruf2 { get; set; }

	[DataMapping(5, Occurrence = DataOccurrence.Optional)]
	public string RufData { get; set; }

	[DataMapping(6, IsEnumByName = true)]
	public TypeIdentificationPorteurCarte IdentificationPorteurDeCarte { get; set; }

	[DataMapping(7)]
	public string NumeroNationalImmatriculation { get; set; }

	[DataMapping(8)]
	public string CleNir { get; set; }

	[DataMapping(9, Length = 2)]
	public CodeRegime CodeRegime { get; set; }

	[DataMapping(10)]
	public short CaisseGestionnaire { get; set; }

	[DataMapping(11, Length = 4)]
	public short CentreGestionnaire { get; set; }

	[DataMapping(12)]
	public string CodeGestion { get; set; }

	[DataMapping(13, Occurrence = DataOccurrence.Optional)]
	public string RufFamille { get; set; }
}
