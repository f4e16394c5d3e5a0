/*
 * Drives a form that creates a note, or edits an existing note or appointment note, and sends it
 * to the note web service. Initialize prepares a blank note for a patient, while InitializeNote
 * loads a stored note or appointment from the local repositories into the bound properties. Send
 * packs those properties into a NoteApi through GetNote, then updates or creates depending on
 * IsEdition; Delete uses the stored id. Every property setter raises a change notification only
 * when the value actually differs. The id and edit flag set by InitializeNote decide what Send and
 * Delete do.
 */
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.ViewModels;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Table;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Patients;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Models;
using LannoTix.Core.Models.Enums;
using System.Linq;

namespace LannoTix.Core.ViewModels.Notes;

public class CreateOrUpdateNoteViewModel : PageViewModelBase, ICanSelectPatient
{
    private readonly NoteRepository _noteRepository = MobileUnity.Resolve<NoteRepository>();
    private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();

    public SelectPatientViewModel SelectPatient { get; } = new();
        
    /// <summary>
    /// Stays 0 for a new note; InitializeNote sets it, GetNote sends it as the note Id and Delete
    /// passes it to the service.
    /// </summary>
    private int _id;
    private int _patientId;
    private DateTime _date;
    private string _noteTitle;
    private string _message;
    private bool _isAppointment;
    private bool _canSelectPatient;
    private bool _displayPatient;
    /// <summary>
    /// Backing field of IsEdition.
    /// </summary>
    private bool _isModification;
    private string _title;
    private string _subTitle;
    private bool _showInHome;
    private bool _showInAgenda;
    private PickerItem<SlotColor?> _selectedColor;
    private List<PickerItem<SlotColor?>> _colors;
    private int[] _icons;
    private string _physicianId;

    public CreateOrUpdateNoteViewModel()
    {
        // Only the date part of "now" is kept, so a new note starts at midnight of the current
        // day.
        Date = MobileUnity.Resolve<IDateTimeService>().NowUnspecified.Date;
        // One picker entry per known slot color, plus a leading "Aucune" entry whose key is null,
        // so a note with no color still finds an entry when the color is matched on load.
        var colors = LannoTix.Core.Helpers.Dictionaries.SlotColorNames.Select(x => new PickerItem<SlotColor?>(x.Key, x.Value)).ToList();
        colors.Insert(0, new PickerItem<SlotColor?>(null, "Aucune"));
        Colors = colors;
    }

    public DateTime Date
    {
        get => _date;
        set
        {
            // DateTime equality compares ticks only, so a value that differs just in Kind raises
            // no notification.
            if (DateTime.Equals(_date, value)) return;
            _date = value;
            RaisePropertyChanged();
        }
    }

    public string NoteTitle
    {
        get => _noteTitle;
        set
        {
            if (string.Equals(_noteTitle, value, StringComparison.Ordinal)) return;
            _noteTitle = value;
            RaisePropertyChanged();
        }
    }

    public string Message
    {
        get => _message;
        set
        {
            if (string.Equals(_message, value, StringComparison.Ordinal)) return;
            _message = value;
            RaisePropertyChanged();
        }
    }

    public bool IsAppointment
    {
        get => _isAppointment;
        set
        {
            if (_isAppointment == value) return;
            _isAppointment = value;
            RaisePropertyChanged();
        }
    }
        
    public bool CanSelectPatient
    {
        get => _canSelectPatient;
        set
        {
            if (_canSelectPatient == value) return;
            _canSelectPatient = value;
            RaisePropertyChanged();
        }
    }

    public bool DisplayPatient
    {
        get => _displayPatient;
        set
        {
            if (_displayPatient == value) return;
            _displayPatient = value;
            RaisePropertyChanged();
        }
    }

    public bool IsEdition
    {
        get => _isModification;
        set
        {
            if (_isModification == value) return;
            _isModification = value;
            RaisePropertyChanged();
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal)) return;
            _title = value;
            RaisePropertyChanged();
        }
    }
        
    public string SubTitle
    {
        get => _subTitle;
        set
        {
            if (string.Equals(_subTitle, value, StringComparison.Ordinal)) return;
            _subTitle = value;
            RaisePropertyChanged();
        }
    }

    public bool ShowInHome
    {
        get => _showInHome;
        set
        {
            if (_showInHome == value) return;
            _showInHome = value;
            RaisePropertyChanged();
        }
    }
        
    public bool ShowInAgenda
    {
        get => _showInAgenda;
        set
        {
            if (_showInAgenda == value) return;
            _showInAgenda = value;
            RaisePropertyChanged();
        }
    }
        
    public PickerItem<SlotColor?> SelectedColor
    {
        get => _selectedColor;
        set
        {
            if (Equals(_selectedColor, value)) return;
            _selectedColor = value;
            RaisePropertyChanged();
        }
    }
        
    public List<PickerItem<SlotColor?>> Colors
    {
        get => _colors;
        set
        {
            // List and array types use reference equality here, so assigning a new collection with
            // the same content still notifies.
            if (Equals(_colors, value)) return;
            _colors = value;
            RaisePropertyChanged();
        }
    }
        
    public int[] Icons
    {
        get => _icons;
        set
        {
            if (Equals(_icons, value)) return;
            _icons = value;
            RaisePropertyChanged();
        }
    }

    public string PhysicianId
    {
        get => _physicianId;
        set
        {
            if (string.Equals(_physicianId, value, StringComparison.Ordinal)) return;
            _physicianId = value;
            RaisePropertyChanged();
        }
    }
        
    public async Task Initialize(int patientId)
    {
        _patientId = patientId;
        Title = "Nouvelle note";
        CanSelectPatient = true;
        // The constructor already sets today's date, so this applies only if Date was reset to its
        // default.
        if(Date == default)
            Date = MobileUnity.Resolve<IDateTimeService>().NowUnspecified.Date;
        // SetPatient ignores ids of 0 or less, so Initialize(0) leaves the patient empty and
        // selectable.
        await SetPatient(patientId);
    }
        
    public async Task InitializeNote(int noteId, bool isAppointment)
    {
        _id = noteId;
        CanSelectPatient = false;
        IsEdition = true;
        IsAppointment = isAppointment;
        if (isAppointment)
        {
            // Appointment notes are read from the appointment table: only date, description and
            // patient come across, and title, visibility, color and icons keep their defaults.
            var appointment = await _appointmentRepository.One(noteId);
            Date = appointment.StartDateTime;
            Message = appointment.Description;
            Title = "Note de rendez-vous";
            var patientId = appointment.PatientId;
            // A null patient id becomes 0, which SetPatient skips.
            await SetPatient(patientId ?? 0);
            DisplayPatient = true;
            // SubTitle must take the heading before Title is overwritten with the patient name;
            // swapping these two lines would lose the heading.
            SubTitle = Title; 
            Title = SelectPatient.PatientName;
        }
        else
        {
            TableNote note = await _noteRepository.One(noteId);
            // A missing note leaves the form empty but already in edit mode, since IsEdition was
            // set above.
            if (note == null) return;
            NoteTitle = note.Title;
            Message = note.Message;
                
            Date = note.Date;
            Title = "Modifier la note";
            ShowInHome = note.IsVisibleInHome;
            ShowInAgenda = note.IsVisibleInAgenda;
            // Matches the stored color against the picker keys; a null stored color selects the
            // "Aucune" entry.
            SelectedColor = Colors?.FirstOrDefault(x => x.Key == note.Color);
            Icons = note.Icons.IntToIconArray();
                
            var patientId = note.PatientId;
            await SetPatient(patientId ?? 0);
            // The patient block is shown only for a positive patient id, and only then does the
            // patient name replace the heading.
            DisplayPatient = (patientId ?? 0) > 0;
            if (DisplayPatient)
            {
                SubTitle = Title; 
                Title = SelectPatient.PatientName;
            }
                
        }
    }

    public async Task<bool> Send()
    {
        // Nothing is sent offline; the caller gets false after a warning.
        if (!IsConnected)
        {
            MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Warning, "Connectez vous à internet", false);
            return false;
        }
        var restService = MobileUnity.Resolve<INoteWebService>();
        var note = GetNote();
        if (IsEdition)
        {
            // Edits go through a wrapper carrying IsAppointment, so the service can tell an
            // appointment note from a plain note with the same id.
            var editNote = new EditNoteApi{ Note = note, IsAppointment = IsAppointment,Icons = Icons};
            await restService.Update(editNote);
        }
        else
        {
            // A new note is forwarded to the office only when a physician id is set and office
            // sync is enabled in user settings; otherwise it is created without a physician.
            var sendToOffice = false;
            if (!string.IsNullOrEmpty(PhysicianId) && UserSettings.Current.SyncOffice)
            {
                note.PhysicianId = PhysicianId;
                sendToOffice = true;
            }
            await restService.Create(note, sendToOffice);
        }

        // IsSuccess reflects the last call made on the service, which is Update or Create above;
        // on failure the service's own message is shown.
        if (!restService.IsSuccess)
        {
            MessageBox.SetMessage(restService);
            return false;
        }
        await Task.Delay(100);
        return true;
    }

    public async Task<bool> Delete()
    {
        // A note that was never loaded has id 0, so deletion is refused with a warning instead of
        // calling the service.
        if (!IsEdition)
        {
            MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Warning, "Cette note n'a pas encore été créée.", false);
            return false;
        }
        var restService = MobileUnity.Resolve<INoteWebService>();
        await restService.Delete(_id, IsAppointment);
        // Unlike Send, a failed delete shows no message here; the caller only gets false.
        return restService.IsSuccess;
    }

    private NoteApi GetNote()
    {
        var note = new NoteApi
        {
            Message = Message,
            Title = NoteTitle,
            Date = Date.ToUnspecified(),
            PatientId = SelectPatient.SelectedPatient?.Id, 
            Id = _id,
            IsVisibleInHome = ShowInHome,
            IsVisibleInAgenda = ShowInAgenda,
            SelectedColor = (int?)SelectedColor?.Key,
            SelectedIcons = Icons
        };
        return note;
    }

    private async Task SetPatient(int patientId)
    {
        // Ids of 0 or less mean "no patient" and leave SelectPatient unchanged.
        if(patientId <= 0) return;
        var patientService = MobileUnity.Resolve<PatientRepository>();
        var patient = await patientService.OnePatient(patientId);
        SelectPatient.SetPatient(patient);
    }
}
