/*
 * Holds the editable descriptive fields of an uploaded file: its title, two notes and whether the
 * patient may see it. The IUploadFile constructor copies these values in, and UpdateTo writes them
 * back onto a model. Each setter raises a change notification only when the value really changes.
 */
using System;
using LannoTix.Core.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LannoTix.Core.ViewModels.Documents
{
    public class DocumentInfoViewModel : ViewModelBase
    {
        private string _title;
        private string _note;
        private string _patientNote;
        private bool _isVisibleForPatient;

        public DocumentInfoViewModel()
        {
        }

        /// <summary>
        /// Assigns through the setters, so every value that differs from the default null or false
        /// raises a notification during construction.
        /// </summary>
        public DocumentInfoViewModel(IUploadFile model)
        {
            Title = model.Title;
            Note = model.Note;
            PatientNote = model.PatientNote;
            IsVisibleForPatient = model.IsVisibleForPatient;
        }

        public string Title
        {
            get => _title;
            set
            {
                // Ordinal comparison: values that differ only in case still count as a change, and
                // null equals only null.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string Note
        {
            get => _note;
            set
            {
                if (string.Equals(_note, value, StringComparison.Ordinal))
                {
                    return;
                }
                _note = value;
                RaisePropertyChanged(nameof(Note));
            }
        }

        public string PatientNote
        {
            get => _patientNote;
            set
            {
                if (string.Equals(_patientNote, value, StringComparison.Ordinal))
                {
                    return;
                }
                _patientNote = value;
                RaisePropertyChanged(nameof(PatientNote));
            }
        }

        public bool IsVisibleForPatient
        {
            get => _isVisibleForPatient;
            set
            {
                if (_isVisibleForPatient == value)
                {
                    return;
                }
                _isVisibleForPatient = value;
                RaisePropertyChanged(nameof(IsVisibleForPatient));
            }
        }

        /// <summary>
        /// Overwrites all four values on the given model, even when a value here is null. The
        /// target can be the model passed to the constructor or any other IUploadFile.
        /// </summary>
        public void UpdateTo(IUploadFile model)
        {
            model.Title = Title;
            model.Note = Note;
            model.PatientNote = PatientNote;
            model.IsVisibleForPatient = IsVisibleForPatient;
        }
    }
}
