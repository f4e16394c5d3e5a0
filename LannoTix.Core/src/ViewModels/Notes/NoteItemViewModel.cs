/*
 * Wraps either an appointment or a stored note in one bindable item for the notes list, and every
 * setter goes through the base class's SetProperty, with ordinal comparison for strings. Each
 * constructor fills only the fields its source has. PatientName, PhysicianInitials, PhysicianColor
 * and IsExpanded are set later by NotesViewModel once the item exists. Together, Id and
 * IsAppointment tell items apart.
 */
using Mobile.Core.ViewModels;
using LannoTix.Core.Extensions;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.ViewModels.Ui;

namespace LannoTix.Core.ViewModels.Notes;

public class NoteItemViewModel : ViewModelBase, IPhysicianNote
{
    private string _title;
    private string _message;
    private DateTime _date;
    private bool _isExpanded;
    private bool _isVisibleHome;
    private bool _isVisibleInAgenda;
    private int? _patientId;
    private string _patientName;
    private int _icons;
    private SlotColor? _color;
    private string _physicianId;
    private string _physicianInitials;
    private SlotColor? _physicianColor;

    /// <summary>
    /// Appointment items get a fixed title and take their message from Description. Their
    /// visibility flags, Icons and Color keep the defaults false, 0 and null.
    /// </summary>
    public NoteItemViewModel(Appointment appointment)
    {
        IsAppointment = true;
        Id = appointment.Id;
        Message = appointment.Description;
        Date = appointment.StartDateTime;
        Title = "Note de rendez-vous";
        PatientId = appointment.PatientId;
        PhysicianId = appointment.PhysicianId;
    }

    /// <summary>
    /// Note items leave IsAppointment false, so note 5 and appointment 5 count as different items
    /// when the list is rebuilt.
    /// </summary>
    public NoteItemViewModel(INote note)
    {
        Id = note.Id;
        Title = note.Title;
        Message = note.Message;
        Date = note.Date;
        IsVisibleHome = note.IsVisibleInHome;
        IsVisibleInAgenda = note.IsVisibleInAgenda;
        Icons = note.Icons;
        Color = note.Color;
        PatientId = note.PatientId;
        PhysicianId = note.PhysicianId;
    }

    /// <summary>
    /// Holds either an appointment id or a note id, so it is unique only when paired with
    /// IsAppointment.
    /// </summary>
    public int Id { get; }

    public bool IsAppointment { get; }

    public string Title
    {
        get { return _title; }
        set { SetProperty(ref _title, value, StringComparison.Ordinal); }
    }

    public string Message
    {
        get { return _message; }
        set { SetProperty(ref _message, value, StringComparison.Ordinal); }
    }

    public DateTime Date
    {
        get { return _date; }
        set { SetProperty(ref _date, value); }
    }

    /// <summary>
    /// Neither constructor sets this. NotesViewModel.SetNotes copies it from the previous list, so
    /// expanded items stay expanded after a reload.
    /// </summary>
    public bool IsExpanded
    {
        get { return _isExpanded; }
        set { SetProperty(ref _isExpanded, value); }
    }

    public bool IsVisibleHome
    {
        get { return _isVisibleHome; }
        set { SetProperty(ref _isVisibleHome, value); }
    }

    public bool IsVisibleInAgenda
    {
        get { return _isVisibleInAgenda; }
        set { SetProperty(ref _isVisibleInAgenda, value); }
    }

    public int? PatientId
    {
        get { return _patientId; }
        set { SetProperty(ref _patientId, value); }
    }

    /// <summary>
    /// Filled from the local patient list for every filter except Mine. It stays null when
    /// PatientId is null or not found.
    /// </summary>
    public string PatientName
    {
        get { return _patientName; }
        set { SetProperty(ref _patientName, value, StringComparison.Ordinal); }
    }

    public int Icons
    {
        get { return _icons; }
        set { SetProperty(ref _icons, value); }
    }

    public SlotColor? Color
    {
        get { return _color; }
        set { SetProperty(ref _color, value); }
    }

    public string PhysicianId
	{
		get { return _physicianId; }
		set { SetProperty(ref _physicianId, value, StringComparison.Ordinal); }
	}

    /// <summary>
    /// Set, together with PhysicianColor, only in patient mode when office sync is on and
    /// PhysicianId matches an office physician.
    /// </summary>
    public string PhysicianInitials
	{
		get { return _physicianInitials; }
		set { SetProperty(ref _physicianInitials, value, StringComparison.Ordinal); }
	}

    public SlotColor? PhysicianColor
	{
		get { return _physicianColor; }
		set { SetProperty(ref _physicianColor, value); }
	}
}
