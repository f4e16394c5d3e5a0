/*
 * Contracts for a bridge to local practice software. The service picks the software source,
 * supplies an engine, downloads OLE DB or ODBC drivers while raising progress and completion
 * events, and starts watching. The engine reads patients, physicians, debts and appointments and
 * lists the directories and files to upload.
 */
using LannoTix.Core.Models.Bridge;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Sync;
using LannoTix.Core.Models.Vega;
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Interfaces.Sync
{
	public interface IBridgeService
	{
		SoftwareSource GetAndInitializeSoftwareSource();
		IEngine GetEngineService();
		void DownloadOledbDriver();
		void DownloadOdbcDriver();
		bool HasOledbDrivers();
		bool HasOdbcDrivers();
		event EventHandler<double> DownloadProgress;
		event EventHandler DownloadCompleted;
		void StartWatch();
	}

	public interface IEngine
	{
		bool HasErrors { get; }
		string Errors { get; }
		SoftwareSource SoftwareSource { get; }
		bool HasFiles();
		List<Patient> GetPatients(DateTime? lastModification);
		List<LocalPhysician> GetPhysicians();
		List<PatientDebts> GetPatientDebts();
		List<VegaAppointment> AppointmentWithoutSession();
		IReadOnlyList<string> GetDirectoriesToUpload();
		IEnumerable<string> GetFilesToUpload();
		/// <summary>
		/// Reports failure as false and puts the reason in error.
		/// </summary>
		bool CanReadPatientData(out string error);
	}
}
