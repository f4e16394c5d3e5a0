/*
 * Prescription web calls that fetch prescriptions changed since a date and send an edit whose
 * result is an untyped object.
 */
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IPrescriptionWebService : IWebServiceBase
	{
		Task<IEnumerable<Prescription>> LastFrom(DateTime lastUpdatedDate);
		Task<object> Edit(PrescriptionModel model);
	}
}
