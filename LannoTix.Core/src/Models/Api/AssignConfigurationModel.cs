/*
 * Packs the settings for assigning an agenda week configuration over a date range into a Json.NET
 * payload with one-letter keys. The second constructor copies most values from an
 * AssignWeekViewModel. PhysicianId and AssignPeriod are not set by either constructor, so a caller
 * that needs them must assign them afterwards.
 */
using System;
using System.Collections.Generic;
using LannoTix.Core.Interfaces;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.Models.Dto;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class AssignConfigurationModel : INotifyFreeSlot
    {
        /// <summary>
        /// Builds an empty instance with every property at its default, for example for
        /// deserialization.
        /// </summary>
        public AssignConfigurationModel()
        {
        }
        
        public AssignConfigurationModel(AssignWeekViewModel model)
        {
            // When no week is selected, the null-conditional chain yields null and the fallback
            // sends configuration id 0 instead of throwing.
            SelectedAgendaConfig = model.SelectedWeek?.Key.Id ?? 0;
            StartDate = model.Start;
            EndDate = model.End;
            DontDuplicate = model.DontDuplicate;
            DeletePreviousSlots = model.DeletePreviousSlots;
            // The view model's BankHolidays list is sent as RecurrenceCheck under the key "f".
            RecurrenceCheck = model.BankHolidays;
            NotifyAlert = model.NotifyAlert;
            NotifyQueue = model.NotifyQueue;
            NotifyOffice = model.NotifyOffice;
            QueueDelay = model.QueueDelay;
            AlertDelay = model.AlertDelay;
        }

        [JsonProperty(PropertyName = "a")]
        public int SelectedAgendaConfig { get; set; }
        [JsonProperty(PropertyName = "b")]
        public DateTime StartDate { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime EndDate { get; set; }
        [JsonProperty(PropertyName = "d")]
        public bool DontDuplicate { get; set; }
        [JsonProperty(PropertyName = "f")]
        public IList<AppointmentCheckDTO> RecurrenceCheck { get; set; }
        [JsonProperty(PropertyName = "g")]
        public bool DeletePreviousSlots { get; set; }
        [JsonProperty(PropertyName = "h")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "i")]
        public bool NotifyQueue { get; set; }
        [JsonProperty(PropertyName = "l")]
        public NotificationDelay QueueDelay { get; set; }
        [JsonProperty(PropertyName = "j")]
        public bool NotifyAlert { get; set; }
        [JsonProperty(PropertyName = "m")]
        public NotificationDelay AlertDelay { get; set; }
        [JsonProperty(PropertyName = "k")]
        public bool NotifyOffice { get; set; }
        [JsonProperty(PropertyName = "n")]
        public AssignPeriod AssignPeriod { get; set; }
    }
}
