/*
 * Builds the request payload for a new agenda slot from the form view models, with short JSON
 * keys. The first constructor copies timing, flags, notification settings and only the selected
 * motives and assets. The second runs the first, then adds patient details, phone, recurrence and
 * booking options. Neither constructor fills the prescription, prescriber or physician fields,
 * which stay at their defaults unless set afterwards. AssetSelectionApi and MotiveSelectionApi
 * each carry an id and a selection flag.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.ViewModels.Agenda;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Extensions;

namespace LannoTix.Core.Models.Api.Agenda
{
    public class NewSlotModel : INotifyFreeSlot, IAppointmentPrescriptions, IPrescriberModel
    {
        public NewSlotModel(NewSlotViewModel model)
        {
            Duration = model.Duration;
            SlotDate = model.Date.ToUnspecified();
            // Hours are not padded and minutes are padded to two digits: 9 h 5 min gives "9:05",
            // 14 h 30 min gives "14:30".
            Hour = $"{model.Time.Hours}:{model.Time.Minutes:00}";
            IsAtHome = model.IsAtHome;
            IsBlocked = model.IsBlocked;
            NotifyAlert = model.NotifyAlert;
            NotifyQueue = model.NotifyQueue;
            NotifyOffice = model.NotifyOffice;
            QueueDelay = model.QueueDelay;
            AlertDelay = model.AlertDelay;

            // Unselected motives and assets are dropped rather than sent as false, so every
            // IsSelected in these lists is true. ToList copies the result, so later changes to the
            // view model's collections don't alter the payload.
            Motives = model.Motives.Where(x => x.IsSelected).Select(x => new MotiveSelectionApi { Id = x.Id, IsSelected = x.IsSelected }).ToList();
            Assets = model.Assets.Where(x => x.IsSelected).Select(x => new AssetSelectionApi { Id = x.Id, IsSelected = x.IsSelected }).ToList();
        }

        /// <summary>
        /// The cast selects the other constructor, so the shared fields are set before the patient
        /// fields below.
        /// </summary>
        public NewSlotModel(NewSlotAddPatientViewModel model) : this((NewSlotViewModel)model)
        {
            LastName = model.LastName;
            FirstName = model.FirstName;
            Address = model.Address;
            Zipcode = model.Zipcode;
            City = model.City;
            // Surrounding whitespace is trimmed; a null Mail stays null.
            Email = model.Mail?.Trim();

            // With no phone typed, PhoneNumber stays null and PhoneType stays 0.
            if (!string.IsNullOrEmpty(model.Phone))
            {
                var mobile = model.Phone.ToPhone();
                // The normalized number decides the type, Mobile or else Main, and that type is
                // sent twice: inside PhoneNumber and as the int PhoneType.
                var type = mobile.IsMobilePhone() ? PhoneNumberType.Mobile : PhoneNumberType.Main;

                PhoneNumber = new PhoneNumber
                {
                    Phone = mobile,
                    PhoneNumberType = type
                };

                PhoneType = (int)type;
            }

            IsNewPatient = model.IsNewPatient;
            // Null when no existing patient is selected.
            Patient_Id = model.SelectedPatient?.Id;
            IsRecurring = model.IsRecurring;
            RecurrenceCount = model.RecurrenceCount;
            DontCreateSlots = false;
            Description = model.Description;
            SendMail = model.SendMail;
            SendSms = model.SendSms;
            CanPatientConfirm = model.CanPatientConfirm;
            IsRdvConfirmed = model.IsRdvConfirmed;
            RecurrenceCheck = model.AppointmentCheckDtos;
            // A private booking sends AddPrivate; every other booking sends AddPatient.
            NewSlotAction = model.IsPrivate ? NewSlotAction.AddPrivate : NewSlotAction.AddPatient;
            Subject = model.Subject;
            BirthDate = model.BirthDate;
            Icons = model.Icons;
        }

        /// <summary>
        /// Each key is the field's name in the payload: changing one changes the wire format, and
        /// keys must stay unique within the class.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public DateTime SlotDate { get; set; }

        [JsonProperty(PropertyName = "b")]
        public string Hour { get; set; }

        [JsonProperty(PropertyName = "c")]
        public int Duration { get; set; }

        [JsonProperty(PropertyName = "d")]
        public bool IsBlocked { get; set; }

        [JsonProperty(PropertyName = "e")]
        public bool IsAtHome { get; set; }

        [JsonProperty(PropertyName = "f")]
        public List<AssetSelectionApi> Assets { get; set; }

        [JsonProperty(PropertyName = "g")]
        public List<MotiveSelectionApi> Motives { get; set; }

        [JsonProperty(PropertyName = "h")]
        public IList<AppointmentCheckDTO> RecurrenceCheck { get; set; }

        [JsonProperty(PropertyName = "i")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "j")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "k")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "l")]
        public PhoneNumber PhoneNumber { get; set; }

        [JsonProperty(PropertyName = "m")]
        public int PhoneType { get; set; }

        [JsonProperty(PropertyName = "n")]
        public bool IsNewPatient { get; set; }

        [JsonProperty(PropertyName = "o")]
        public int? Patient_Id { get; set; }

        [JsonProperty(PropertyName = "p")]
        public bool IsRecurring { get; set; }

        [JsonProperty(PropertyName = "q")]
        public int RecurrenceCount { get; set; }

        [JsonProperty(PropertyName = "r")]
        public bool DontCreateSlots { get; set; }

        [JsonProperty(PropertyName = "s")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "t")]
        public bool SendMail { get; set; }

        [JsonProperty(PropertyName = "u")]
        public bool SendSms { get; set; }

        [JsonProperty(PropertyName = "v")]
        public bool CanPatientConfirm { get; set; }

        [JsonProperty(PropertyName = "w")]
        public bool IsRdvConfirmed { get; set; }

        [JsonProperty(PropertyName = "x")]
        public NewSlotAction NewSlotAction { get; set; }

        [JsonProperty(PropertyName = "y")]
        public string Subject { get; set; }

        /// <summary>
        /// Not set by either constructor, so it is null unless assigned afterwards.
        /// </summary>
        [JsonProperty(PropertyName = "z")]
        public string PhysicianId { get; set; }

        [JsonProperty(PropertyName = "1")]
        public bool NotifyQueue { get; set; }

        [JsonProperty(PropertyName = "7")]
        public NotificationDelay QueueDelay { get; set; }

        [JsonProperty(PropertyName = "2")]
        public bool NotifyAlert { get; set; }

        [JsonProperty(PropertyName = "8")]
        public NotificationDelay AlertDelay { get; set; }

        [JsonProperty(PropertyName = "3")]
        public bool NotifyOffice { get; set; }

        [JsonProperty(PropertyName = "4")]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "5")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "6")]
        public string Zipcode { get; set; }

        [JsonProperty(PropertyName = "9")]
        public int[] Icons { get; set; }

        [JsonProperty(PropertyName = "10")]
        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// These prescription and prescriber fields keep their defaults (null, false or 0) unless
        /// the caller fills them.
        /// </summary>
        [JsonProperty(PropertyName = "a1")]
        public Prescription Prescription { get; set; }

        [JsonProperty(PropertyName = "a2")]
        public bool IsNewPrescription { get; set; }

        [JsonProperty(PropertyName = "a3")]
        public List<int> PrescriptionIds { get; set; }

        [JsonProperty(PropertyName = "a4")]
        public bool IsNewPrescriber { get; set; }

        [JsonProperty(PropertyName = "a5")]
        public Prescriber Prescriber { get; set; }

        [JsonProperty(PropertyName = "a6")]
        public int PrescriberId { get; set; }
    }

    /// <summary>
    /// One entry of the Assets list; built only for selected assets.
    /// </summary>
    public class AssetSelectionApi
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "b")]
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// One entry of the Motives list; built only for selected motives.
    /// </summary>
    public class MotiveSelectionApi
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "b")]
        public bool IsSelected { get; set; }
    }
}
