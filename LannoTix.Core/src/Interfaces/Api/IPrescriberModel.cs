/*
 * Links a model to a prescriber by object and by id, with a new-prescriber flag.
 */
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Interfaces.Api
{
	public interface IPrescriberModel
	{
		bool IsNewPrescriber { get; set; }
		Prescriber Prescriber { get; set; }
		int PrescriberId { get; set; }
	}
}
