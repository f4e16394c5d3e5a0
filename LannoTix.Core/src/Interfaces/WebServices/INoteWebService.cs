/*
 * Note web calls: fetch changes since a date, create with an isOffice flag, update from an edit
 * model, and delete by id with an isAppointment flag.
 */
using LannoTix.Core.Models.Api;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface INoteWebService : IWebServiceBase
	{
		Task<IEnumerable<NoteApi>> LastFrom(DateTime lastUpdatedDate);

		Task Create(NoteApi model, bool isOffice);
		Task Update(EditNoteApi model);
		Task Delete(int id, bool isAppointment);
	}
}
