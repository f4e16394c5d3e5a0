/*
 * Edits the details of an existing document and sends them to the server. Initialize loads the
 * record by id, builds the editable DocumentInfo and a FileViewModel around that same record, and
 * loads the linked patient when one is set. Update checks connectivity, copies the edited details
 * onto the record and sends the record through the document web service, showing the service's
 * message when the call fails.
 */
using System;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using LannoTix.Core.Interfaces;
using Mobile.Core.Models.Api;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;

namespace LannoTix.Core.ViewModels.Documents
{
    public class UpdateDocumentInfoViewModel : PageViewModelBase
	{
		PhysicianFile _file;
		private FileViewModel _fileViewModel;
		public FileViewModel FileViewModel
		{
			get => _fileViewModel;
			set
			{
				if (Equals(_fileViewModel, value))
					return;
				_fileViewModel = value;
				RaisePropertyChanged();
			}
		}

		private Patient _patient;
		public Patient Patient
		{
			get => _patient;
			set
			{
				if (Equals(_patient, value))
					return;
				_patient = value;
				RaisePropertyChanged();
			}
		}

		private bool _isPatient;
		public bool IsPatient
		{
			get => _isPatient;
			set
			{
				if (_isPatient == value)
					return;
				_isPatient = value;
				RaisePropertyChanged();
			}
		}

		private DocumentInfoViewModel _documentInfo;
		public DocumentInfoViewModel DocumentInfo
		{
			get => _documentInfo;
			set
			{
				if (Equals(_documentInfo, value))
					return;
				_documentInfo = value;
				RaisePropertyChanged();
			}
		}


		public async Task Initialize(int documentId)
		{
			_file = await MobileUnity.Resolve<DocumentRepository>().One(documentId);

			// An unknown id leaves every property unset, and Update relies on DocumentInfo and
			// _file, so Initialize must find the record first.
			if (_file == null)
				return;

			DocumentInfo = new DocumentInfoViewModel(_file);
			FileViewModel = new FileViewModel(_file);

			// Without a patient id, IsPatient stays false and Patient stays null.
			if (!_file.PatientId.HasValue)
				return;
				
			IsPatient = true;
			Patient = await MobileUnity.Resolve<PatientRepository>().OnePatient(_file.PatientId.Value);
		}

		public async Task<bool> Update()
		{
			if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
			{
				// When offline the call returns false before any edits reach the record.
				MessageBox.SetMessage(MessageType.NotConnected, "Connectez vous à internet.", false);
				return false;
			}

			// The edits are applied to the in-memory record before the request, so they stay on it
			// even if the server call fails.
			DocumentInfo.UpdateTo(_file);

			var documentService = MobileUnity.Resolve<IDocumentWebService>();

			await documentService.Update(_file);
			
			// The result is read from the service's IsSuccess after the await, not from a return
			// value.
			if (documentService.IsSuccess)
			{
				return true;
			}
			
			MessageBox.SetMessage(documentService);

			return false;
		}
	}
}
