using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Bulk;
using LannoTix.Core.Models.Api.PatientModels;
using LannoTix.Core.Models.Db;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IPatientWebService : IWebServiceBase
	{
		/// <summary>
		/// Save a newly created patient
		/// </summary>
		Task<PatientSummary> Create(PatientEditModelApi model);

		/// <summary>
		/// Get last relation between patient and physician
		/// </summary>
		Task<IEnumerable<PhysicianPatientRelation>> LastRelations(DateTime lastUpdate);

		/// <summary>
		/// Get last relation between patient and physician
		/// </summary>
		Task<OfficePatients> LastOfficeRelations(DateTime lastPatientUpdate, DateTime lastRelationUpdate);

		/// <summary>
		/// Save an updated patient
		/// </summary>
		Task<PatientSummary> Update(PatientEditModelApi model);

        /// <summary>
		/// Save a new bulk patients list
		/// </summary>
		Task<string> CreatePatients(BulkPatientModel model);

		/// <summary>
		/// Save an updated bulk patients list
		/// </summary>
		Task<string> UpdatePatients(BulkPatientModel model);

        /// <summary>
        /// Sends a reminder summary to a patient; the server reply comes back as text.
        /// </summary>
        Task<string> SendSummary(PatientReminderModel model);
    }
}
