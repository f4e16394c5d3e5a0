/*
 * Prescriber web calls that fetch prescribers changed since a date and update a single prescriber.
 */
using LannoTix.Core.Models.Db;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IPrescriberWebService : IWebServiceBase
	{
		Task<IEnumerable<Prescriber>> LastFrom(DateTime lastUpdatedDate);
		Task Update(Prescriber model);
	}
}
