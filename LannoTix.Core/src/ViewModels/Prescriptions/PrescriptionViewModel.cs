/*
 * Keeps a Prescription editable from a bound page and writes the edits back into it. The
 * constructor copies the model's fields into properties that raise a change notification only when
 * a value actually changes. All edits stay in this object's backing fields until ToPrescription
 * copies them into the single wrapped Prescription. That instance is also what the Prescription
 * property exposes, so its contents lag behind the edits until ToPrescription runs. Place and
 * OriginePrescription must be assigned before ToPrescription for their keys to be written.
 */
using Mobile.Core.Models;
using Mobile.Core.Views;
using LannoTix.Core.Models.Db;
using System;
using LannoTix.Core.Models.Enums;
using Newtonsoft.Json;
using Calnotia.Billing.Models.Enums;

namespace LannoTix.Core.ViewModels.Prescriptions;

/// <summary>
/// Editable, change-notifying copy of a Prescription. ToPrescription writes the edits back into the
/// same wrapped instance rather than a new one.
/// </summary>
public class PrescriptionViewModel : PropertyNotification
{
    /// <summary>
    /// Set once by a constructor and never replaced. The Prescription property, ToPrescription and
    /// any outside holder of the model all share this one object.
    /// </summary>
    private readonly Prescription _prescription;

    /// <summary>
    /// Every property keeps its default here: Id 0, PatientId 0, strings and nullables null.
    /// ToPrescription then writes those defaults into the fresh Prescription, except Quotation,
    /// Place and OriginePrescription, which stay untouched while they are null.
    /// </summary>
    public PrescriptionViewModel()
    {
        _prescription = new Prescription();
    }

    /// <summary>
    /// The assignments below go through the setters. A model value equal to the field default, such
    /// as Id 0 or a null Title, hits the equality check and raises no notification.
    /// </summary>
    public PrescriptionViewModel(Prescription model)
    {
        // A null model gives an empty Prescription, so ToPrescription always has an instance to
        // fill.
        if (model == null)
        {
            _prescription = new Prescription();
        }
        else
        {
            _prescription = model;
            // Copying Id means ToPrescription writes the same Id back unless a binding changes it.
            Id = model.Id;
            Title = model.Title;
            Note = model.Note;
            // The Place and OriginePrescription pickers are not loaded from the model, so they
            // start null even when the model has values; the edit page selects them once its
            // picker lists exist.
            PlaceIdentifier = model.PlaceIdentifier;
            Icons = model.Icons;
            Color = model.Color;
            // LastAppointmentDate and AppointmentCount are read here but never written back by
            // ToPrescription.
            LastAppointmentDate = model.LastAppointmentDate;
            AppointmentCount = model.AppointmentCount;
            PhysicianId = model.PhysicianId;
            PatientId = model.PatientId;
            PrescriberId = model.PrescriberId;
            PrescriptionDate = model.PrescriptionDate;
            BillReminder = model.BillReminder;
            AppointmentMax = model.AppointmentMax;
            Start = model.Start;
            End = model.End;
            IsBlocked = model.IsBlocked;
            // The quotation is copied in its stored case. ToPrescription upper-cases it on the way
            // back, so "ab12" is saved as "AB12".
            Quotation = model.Quotation;
        }
    }

    private int _id;
    public int Id
    {
        get => _id;
        set
        {
            // Returning early on an equal value keeps a binding that writes back the same number
            // from raising a redundant change event.
            if (_id == value)
            {
                return;
            }
            _id = value;
            RaisePropertyChanged();
        }
    }

    private string _title;
    public string Title
    {
        get => _title;
        set
        {
            // The ordinal comparison treats case as a change. "abc" to "Abc" notifies, while null
            // to null does not.
            if (string.Equals(_title, value, StringComparison.Ordinal))
            {
                return;
            }
            _title = value;
            RaisePropertyChanged();
        }
    }

    private string _note;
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
            RaisePropertyChanged();
        }
    }

    private int _icons;
    public int Icons
    {
        get => _icons;
        set
        {
            if (_icons == value)
            {
                return;
            }
            _icons = value;
            RaisePropertyChanged();
        }
    }

    private SlotColor? _color;
    public SlotColor? Color
    {
        get => _color;
        set
        {
            // Nullable Equals does not throw when _color is null. It returns true only when both
            // are null or both hold the same SlotColor.
            if (_color.Equals(value))
            {
                return;
            }
            _color = value;
            RaisePropertyChanged();
        }
    }

    private DateTime? _lastAppointmentDate;
    public DateTime? LastAppointmentDate
    {
        get => _lastAppointmentDate;
        set
        {
            // The static Equals compares the boxed values. Two nulls count as equal, and two equal
            // dates with different time parts count as a change.
            if (Equals(_lastAppointmentDate, value))
            {
                return;
            }
            _lastAppointmentDate = value;
            RaisePropertyChanged();
        }
    }

    private int _appointmentCount;
    public int AppointmentCount
    {
        get => _appointmentCount;
        set
        {
            if (_appointmentCount == value)
            {
                return;
            }
            _appointmentCount = value;
            RaisePropertyChanged();
        }
    }

    private string _physicianId;
    public string PhysicianId
    {
        get => _physicianId;
        set
        {
            if (string.Equals(_physicianId, value, StringComparison.Ordinal))
            {
                return;
            }
            _physicianId = value;
            RaisePropertyChanged();
        }
    }

    private int _patientId;
    public int PatientId
    {
        get => _patientId;
        set
        {
            if (_patientId == value)
            {
                return;
            }
            _patientId = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Exposes the wrapped instance as it currently stands. Edits made through the properties reach
    /// it only after ToPrescription.
    /// </summary>
    public Prescription Prescription => _prescription;

    private int? _prescriberId;
    public int? PrescriberId
    {
        get => _prescriberId;
        set
        {
            // Both sides are boxed, so a change from 3 to null, or from null to 3, raises a
            // notification.
            if (Equals(_prescriberId, value))
            {
                return;
            }
            _prescriberId = value;
            RaisePropertyChanged();
        }
    }

    private DateTime? _prescriptionDate;
    public DateTime? PrescriptionDate
    {
        get => _prescriptionDate;
        set
        {
            if (Equals(_prescriptionDate, value))
            {
                return;
            }
            _prescriptionDate = value;
            RaisePropertyChanged();
        }
    }

    private int? _billReminder;
    public int? BillReminder
    {
        get => _billReminder;
        set
        {
            if (Equals(_billReminder, value))
            {
                return;
            }
            _billReminder = value;
            RaisePropertyChanged();
        }
    }

    private int? _appointmentMax;
    public int? AppointmentMax
    {
        get => _appointmentMax;
        set
        {
            // A null maximum and a maximum of 0 are distinct values here, and switching between
            // them notifies.
            if (Equals(_appointmentMax, value))
            {
                return;
            }
            _appointmentMax = value;
            RaisePropertyChanged();
        }
    }

    private DateTime? _start;
    public DateTime? Start
    {
        get => _start;
        set
        {
            if (Equals(_start, value))
            {
                return;
            }
            _start = value;
            RaisePropertyChanged();
        }
    }

    private DateTime? _end;
    public DateTime? End
    {
        get => _end;
        set
        {
            if (Equals(_end, value))
            {
                return;
            }
            _end = value;
            RaisePropertyChanged();
        }
    }

    private bool _isBlocked;
    public bool IsBlocked
    {
        get => _isBlocked;
        set
        {
            if (_isBlocked == value)
            {
                return;
            }
            _isBlocked = value;
            RaisePropertyChanged();
        }
    }

    private string? _quotation;
    public string? Quotation
    {
        get => _quotation;
        set
        {
            if (string.Equals(_quotation, value, StringComparison.Ordinal))
            {
                return;
            }
            _quotation = value;
            RaisePropertyChanged();
        }
    }

    private NullablePickerItem<LieuExecution> _place;
    /// <summary>
    /// The short JSON names keep the serialized form compact. Changing them breaks reading JSON
    /// that was already saved.
    /// </summary>
    [JsonProperty(PropertyName = "q")]
    public NullablePickerItem<LieuExecution> Place
    {
        get => _place;
        set
        {
            // The static Equals treats the same reference or two nulls as equal. Otherwise it
            // defers to the picker item's own Equals.
            if (Equals(_place, value))
            {
                return;
            }
            _place = value;
            RaisePropertyChanged();
        }
    }

    private string _placeIdentifier;
    [JsonProperty(PropertyName = "r")]
    public string PlaceIdentifier
    {
        get => _placeIdentifier;
        set
        {
            // A change from null to an empty string counts as a change and notifies.
            if (string.Equals(_placeIdentifier, value, StringComparison.Ordinal))
            {
                return;
            }
            _placeIdentifier = value;
            RaisePropertyChanged();
        }
    }

    private NullablePickerItem<OriginePrescription> _originePrescription;
    [JsonProperty(PropertyName = "s")]
    public NullablePickerItem<OriginePrescription> OriginePrescription
    {
        get => _originePrescription;
        set
        {
            // Reassigning the same picker item instance does not notify, so the selection change
            // fires once per real switch.
            if (Equals(_originePrescription, value))
            {
                return;
            }
            _originePrescription = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Mutates and returns the wrapped instance, so whoever holds the original model sees these
    /// changes too.
    /// </summary>
    public Prescription ToPrescription()
    {
        // Id, Title and the other plain fields below are written unconditionally, so a null Title
        // or Note here clears the model's value.
        _prescription.Id = Id;
        _prescription.Title = Title;
        _prescription.Note = Note;
        _prescription.Icons = Icons;
        _prescription.Color = Color;
        _prescription.PhysicianId = PhysicianId;
        _prescription.PatientId = PatientId;
        _prescription.PrescriberId = PrescriberId;
        _prescription.PrescriptionDate = PrescriptionDate;
        _prescription.BillReminder = BillReminder;
        _prescription.AppointmentMax = AppointmentMax;
        _prescription.Start = Start;
        _prescription.End = End;
        _prescription.IsBlocked = IsBlocked;
        // Only the picker keys are stored: the empty entry, whose key is null, clears the value,
        // while a picker never loaded (null) leaves the model's value as it was.
        _prescription.Place = Place != null ? Place.Key : _prescription.Place;
        // Unlike Place, the identifier is always copied, so a null identifier overwrites the
        // model's.
        _prescription.PlaceIdentifier = PlaceIdentifier;
        // Same rule as Place: only a picker that was never assigned leaves the stored origin as it
        // was.
        _prescription.OriginePrescription = OriginePrescription != null ? OriginePrescription.Key : _prescription.OriginePrescription;
        // An empty quotation leaves the model's existing value unchanged instead of clearing it. A
        // non-empty one is stored in upper case using the current culture.
        if (!string.IsNullOrEmpty(Quotation))
        {
            // A quotation made only of spaces is non-empty, so it is still written, upper-cased.
            _prescription.Quotation = Quotation.ToUpper();
        }
        // The returned object is the same one the Prescription property returns. Calling
        // ToPrescription again just rewrites the same fields.
        return _prescription;
    }
}
