/*
 * Holds the patient picked on a selection screen, with a display name and a selected flag. Each
 * setter raises a change notification only when the value really changes, and SetPatient and
 * ClearPatient update all three together.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Resources;
using System;

namespace LannoTix.Core.ViewModels.Patients
{
	public class SelectPatientViewModel : ViewModelBase
	{
		private Patient _selectedPatient;
		private string _patientName;
		private bool _isPatientSelected;

		public Patient SelectedPatient
		{
			get => _selectedPatient;
			set
			{
				// Static Equals uses Patient's own equality, and compares references when Patient
				// does not override it.
				if (Equals(_selectedPatient, value))
				{
					return;
				}

				_selectedPatient = value;
				RaisePropertyChanged(() => SelectedPatient);
			}
		}

		public string PatientName
		{
			get => _patientName;
			set
			{
				// Ordinal comparison, so a name that differs only in letter case still raises the
				// notification.
				if (string.Equals(_patientName, value, StringComparison.Ordinal))
				{
					return;
				}

				_patientName = value;
				RaisePropertyChanged(() => PatientName);
			}
		}

		public bool IsPatientSelected
		{
			get => _isPatientSelected;
			set
			{
				if (_isPatientSelected == value)
				{
					return;
				}

				_isPatientSelected = value;
				RaisePropertyChanged(() => IsPatientSelected);
			}
		}

		/// <summary>
		/// The patient must not be null. The display name is "LastName FirstName".
		/// </summary>
		public void SetPatient(Patient patient)
		{
			SelectedPatient = patient;
			IsPatientSelected = true;
			PatientName = patient.LastName + " " + patient.FirstName;
		}

		public void ClearPatient()
		{
			// Clearing resets all three properties, so bindings see no selection and no name.
			IsPatientSelected = false;
			SelectedPatient = null;
			PatientName = null;
		}
	}
}
