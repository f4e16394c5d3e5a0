/*
 * Wraps a Prescriber record for editing. The second constructor copies the record's fields into
 * properties that raise change notifications, and bindings edit those properties. ToPrescriber
 * then writes the values back into the same record object and returns it. Every setter skips a
 * value equal to the current one and otherwise stores it and raises a notification. The two code
 * fields are held as picker items taken from lists built from the CodeSpecialite and CodeExercice
 * enums, and only their Key goes back to the record. ShowCodesSpecialite is computed from the
 * picked practice type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Extensions;
using Mobile.Core.Models;
using Mobile.Core.Views;
using LannoTix.Core.Models.Db;
using Newtonsoft.Json;
using Calnotia.Billing.Models.Enums;

namespace LannoTix.Core.ViewModels.Prescriptions
{
    /// <summary>
    /// Every setter calls RaisePropertyChanged from PropertyNotification after storing the new
    /// value, never before.
    /// </summary>
    public class PrescriberViewModel : PropertyNotification
    {
        /// <summary>
        /// This is the record being edited: either the instance given to the constructor or a new
        /// one. ToPrescriber mutates and returns this same object rather than a copy.
        /// </summary>
        private readonly Prescriber _prescriber;
        private List<PickerItem<CodeSpecialite>> _codesSpecialites;
        private List<NullablePickerItem<CodeExercice>> _codesExercice;
        private int _id;
        private string _lastName;
        private string _firstName;
        private string _address;
        private string _city;
        private string _zipCode;
        private string _rpps;
        private string _cleRPPSPrescripteur;
        private string _identificationFacturationPrescripteur;
        private string _cleFacturationPrescripteur;
        private string _phone;
        private string _email;
        private int _score;
        private string _note;
        private string _physicianId;
        private DateTime _creationDate;
        private bool _isSalarie;
        /// <summary>
        /// These hold an entry of CodesSpecialites or CodesExercice rather than the bare enum
        /// value. ToPrescriber reads their Key back out.
        /// </summary>
        private PickerItem<CodeSpecialite>? _codeSpecialiteSalarie;
        private string? _identificationStructureSalarie;
        private string? _identificationPrescription;
        private NullablePickerItem<CodeExercice>? _codeExercicePrescripteur;
        private string? _codePrescription;

        /// <summary>
        /// The picker lists are built before anything else, so a view model for a new prescriber
        /// already offers every enum choice and holds an empty Prescriber to fill in.
        /// </summary>
        public PrescriberViewModel()
        {
            _prescriber = new Prescriber();
            CodesSpecialites = EnumExtensions.ToListPicker<CodeSpecialite>();
            CodesExercice = EnumExtensions.ToListPickerWithNullable<CodeExercice>();
        }

        /// <summary>
        /// The parameterless constructor runs first. With a null model the object stays a blank
        /// view model over a new Prescriber, and ToPrescriber still has a target to write into.
        /// </summary>
        public PrescriberViewModel(Prescriber model) : this()
        {
            if (model == null)
                return;

            // This must come before the picker lookups below, which read the stored codes through
            // the Prescriber property and so through this field.
            _prescriber = model;

            Id = model.Id;
            LastName = model.LastName;
            FirstName = model.FirstName;
            Address = model.Address;
            City = model.City;
            ZipCode = model.ZipCode;
            Rpps = model.Rpps;
            CleRPPSPrescripteur = model.CleRPPSPrescripteur;
            IdentificationFacturationPrescripteur = model.IdentificationFacturationPrescripteur;
            CleFacturationPrescripteur = model.CleFacturationPrescripteur;
            Phone = model.Phone;
            Email = model.Email;
            Score = model.Score;
            Note = model.Note;
            PhysicianId = model.PhysicianId;
            CreationDate = model.CreationDate;
            // IsSalarie is read from the record once, here. Later changes to
            // CodeExercicePrescripteur do not update it, and ToPrescriber does not write it back.
            // For example, a record with code S gives true, while one with B or no code gives
            // false.
            IsSalarie = model.CodeExercicePrescripteur == CodeExercice.S;
            CodesSpecialites = EnumExtensions.ToListPicker<CodeSpecialite>();
            CodesExercice = EnumExtensions.ToListPickerWithNullable<CodeExercice>();
            // This maps the stored enum value to its picker entry by comparing Key. If no entry
            // matches, the property is left at FirstOrDefault's default.
            CodeSpecialiteSalarie = CodesSpecialites.FirstOrDefault(x => x.Key == Prescriber.CodeSpecialiteSalarie);
            IdentificationStructureSalarie = model.IdentificationStructureSalarie;
            IdentificationPrescription = model.IdentificationPrescription;
            // Setting the property through its setter also notifies ShowCodesSpecialite, so the
            // specialty picker's visibility reflects the loaded practice type.
            CodeExercicePrescripteur = CodesExercice.FirstOrDefault(x => x.Key == Prescriber.CodeExercicePrescripteur);
            CodePrescription = model.CodePrescription;
        }

        public List<PickerItem<CodeSpecialite>> CodesSpecialites
        {
            get => _codesSpecialites;
            set
            {
                // object.Equals on two lists compares references, so assigning a newly built list
                // with the same entries still replaces the field and notifies.
                if (Equals(_codesSpecialites, value)) return;
                _codesSpecialites = value;
                RaisePropertyChanged(nameof(CodesSpecialites));
            }
        }

        public List<NullablePickerItem<CodeExercice>> CodesExercice
        {
            get => _codesExercice;
            set
            {
                if (Equals(_codesExercice, value)) return;
                _codesExercice = value;
                RaisePropertyChanged(nameof(CodesExercice));
            }
        }

        /// <summary>
        /// Computed, not stored. It is true only for the salaried and volunteer practice types
        /// (those whose prescriptions need a specialty, RGInformationPrestation), and false
        /// while no practice type is picked. Its change notification is raised by the
        /// CodeExercicePrescripteur setter.
        /// </summary>
        public bool ShowCodesSpecialite => CodeExercicePrescripteur != null &&
                                           (CodeExercicePrescripteur.Key == CodeExercice.S ||
                                            CodeExercicePrescripteur.Key == CodeExercice.B);

        public int Id
        {
            get => _id;
            set
            {
                if (_id == value) return;
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                // string.Equals is ordinal and case-sensitive and treats two nulls as equal.
                // Changing only letter case, such as "dupont" to "Dupont", still notifies, while
                // null to null does not. The other string setters follow the same pattern.
                if (string.Equals(_lastName, value)) return;
                _lastName = value;
                RaisePropertyChanged(nameof(LastName));
            }
        }

        public string FirstName
        {
            get => _firstName;
            set
            {
                if (string.Equals(_firstName, value)) return;
                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
            }
        }

        public string Address
        {
            get => _address;
            set
            {
                if (string.Equals(_address, value)) return;
                _address = value;
                RaisePropertyChanged(nameof(Address));
            }
        }

        public string City
        {
            get => _city;
            set
            {
                if (string.Equals(_city, value)) return;
                _city = value;
                RaisePropertyChanged(nameof(City));
            }
        }

        public string ZipCode
        {
            get => _zipCode;
            set
            {
                if (string.Equals(_zipCode, value)) return;
                _zipCode = value;
                RaisePropertyChanged(nameof(ZipCode));
            }
        }

        public string Rpps
        {
            get => _rpps;
            set
            {
                if (string.Equals(_rpps, value)) return;
                _rpps = value;
                RaisePropertyChanged(nameof(Rpps));
            }
        }

        public string CleRPPSPrescripteur
        {
            get => _cleRPPSPrescripteur;
            set
            {
                if (string.Equals(_cleRPPSPrescripteur, value)) return;
                _cleRPPSPrescripteur = value;
                RaisePropertyChanged(nameof(CleRPPSPrescripteur));
            }
        }

        /// <summary>
        /// With Newtonsoft.Json this property is written and read under the key n instead of its
        /// own name. Changing the attribute changes the key, and JSON produced earlier would then
        /// no longer fill this property.
        /// </summary>
        [JsonProperty(PropertyName = "n")]
        public string IdentificationFacturationPrescripteur
        {
            get => _identificationFacturationPrescripteur;
            set
            {
                if (string.Equals(_identificationFacturationPrescripteur, value)) return;
                _identificationFacturationPrescripteur = value;
                RaisePropertyChanged(nameof(IdentificationFacturationPrescripteur));
            }
        }

        /// <summary>
        /// This property is serialized under the key o in the same way. Properties without the
        /// attribute use their own names as keys under default settings.
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public string CleFacturationPrescripteur
        {
            get => _cleFacturationPrescripteur;
            set
            {
                if (string.Equals(_cleFacturationPrescripteur, value)) return;
                _cleFacturationPrescripteur = value;
                RaisePropertyChanged(nameof(CleFacturationPrescripteur));
            }
        }

        public string Phone
        {
            get => _phone;
            set
            {
                if (string.Equals(_phone, value)) return;
                _phone = value;
                RaisePropertyChanged(nameof(Phone));
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                if (string.Equals(_email, value)) return;
                _email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }

        public int Score
        {
            get => _score;
            set
            {
                if (_score == value) return;
                _score = value;
                RaisePropertyChanged(nameof(Score));
            }
        }

        public string Note
        {
            get => _note;
            set
            {
                if (string.Equals(_note, value)) return;
                _note = value;
                RaisePropertyChanged(nameof(Note));
            }
        }

        public string PhysicianId
        {
            get => _physicianId;
            set
            {
                if (string.Equals(_physicianId, value)) return;
                _physicianId = value;
                RaisePropertyChanged(nameof(PhysicianId));
            }
        }

        public DateTime CreationDate
        {
            get => _creationDate;
            set
            {
                // DateTime.Equals compares ticks only. A value that differs just in Kind, for
                // example the same ticks marked Utc instead of Local, counts as unchanged and is
                // not stored.
                if (DateTime.Equals(_creationDate, value)) return;
                _creationDate = value;
                RaisePropertyChanged(nameof(CreationDate));
            }
        }

        public bool IsSalarie
        {
            get => _isSalarie;
            set
            {
                if (_isSalarie == value) return;
                _isSalarie = value;
                RaisePropertyChanged(nameof(IsSalarie));
            }
        }

        /// <summary>
        /// This exposes the record object itself. Until ToPrescriber runs, it still holds the
        /// values it had when loaded, not the edits made through this view model.
        /// </summary>
        public Prescriber Prescriber => _prescriber;

        public PickerItem<CodeSpecialite>? CodeSpecialiteSalarie
        {
            get => _codeSpecialiteSalarie;
            set
            {
                // Whether two picker items count as equal depends on PickerItem's Equals.
                // Assigning the entry already held is skipped without a notification.
                if (Equals(_codeSpecialiteSalarie, value)) return;
                _codeSpecialiteSalarie = value;
                RaisePropertyChanged(nameof(CodeSpecialiteSalarie));
            }
        }

        public string IdentificationStructureSalarie
        {
            get => _identificationStructureSalarie;
            set
            {
                if (string.Equals(_identificationStructureSalarie, value)) return;
                _identificationStructureSalarie = value;
                RaisePropertyChanged(nameof(IdentificationStructureSalarie));
            }
        }

        public string IdentificationPrescription
        {
            get => _identificationPrescription;
            set
            {
                if (string.Equals(_identificationPrescription, value)) return;
                _identificationPrescription = value;
                RaisePropertyChanged(nameof(IdentificationPrescription));
            }
        }

        public NullablePickerItem<CodeExercice>? CodeExercicePrescripteur
        {
            get => _codeExercicePrescripteur;
            set
            {
                if (Equals(_codeExercicePrescripteur, value)) return;
                _codeExercicePrescripteur = value;
                // This is raised after the field is assigned, so listeners reading
                // ShowCodesSpecialite see the new result. It is raised on every real change of
                // pick, even when the computed value stays the same; switching from S to B, for
                // example, keeps it true.
                RaisePropertyChanged(nameof(ShowCodesSpecialite));
                RaisePropertyChanged(nameof(CodeExercicePrescripteur));
            }
        }

        public string CodePrescription
        {
            get => _codePrescription;
            set
            {
                if (string.Equals(_codePrescription, value)) return;
                _codePrescription = value;
                RaisePropertyChanged(nameof(CodePrescription));
            }
        }

        /// <summary>
        /// Copies every edited property back onto the held record and returns that same instance,
        /// so the object passed to the constructor is changed in place. IsSalarie and the picker
        /// lists are not copied.
        /// </summary>
        public Prescriber ToPrescriber()
        {
            _prescriber.Id = Id;
            _prescriber.LastName = LastName;
            _prescriber.FirstName = FirstName;
            _prescriber.Address = Address;
            _prescriber.City = City;
            _prescriber.ZipCode = ZipCode;
            _prescriber.Rpps = Rpps;
            _prescriber.CleRPPSPrescripteur = CleRPPSPrescripteur;
            _prescriber.IdentificationFacturationPrescripteur = IdentificationFacturationPrescripteur;
            _prescriber.CleFacturationPrescripteur = CleFacturationPrescripteur;
            _prescriber.Phone = Phone;
            _prescriber.Email = Email;
            _prescriber.Score = Score;
            _prescriber.Note = Note;
            _prescriber.PhysicianId = PhysicianId;
            _prescriber.CreationDate = CreationDate;
            // The record's specialty cannot be empty here. With no item picked, Aucune is stored.
            _prescriber.CodeSpecialiteSalarie = CodeSpecialiteSalarie?.Key ?? CodeSpecialite.Aucune;
            _prescriber.IdentificationStructureSalarie = IdentificationStructureSalarie;
            _prescriber.IdentificationPrescription = IdentificationPrescription;
            // With no picked item, or a picked item whose Key is null, null is stored here. The
            // specialty above falls back to Aucune instead.
            _prescriber.CodeExercicePrescripteur = CodeExercicePrescripteur?.Key;
            _prescriber.CodePrescription = CodePrescription;
            
            return _prescriber;
        }
    }
}
