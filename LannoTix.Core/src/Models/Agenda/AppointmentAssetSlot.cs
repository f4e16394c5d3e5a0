/*
 * Copies the asset id, slot color and display priority from an AppointmentAssetRelation into a
 * flat object, once, so later changes to the relation are not reflected here.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.ViewModels;

namespace LannoTix.Core.Models.Agenda
{
    public class AppointmentAssetSlot
    {
        public AppointmentAssetSlot(AppointmentAssetRelation appointmentAssetRelation)
        {

            AssetId = appointmentAssetRelation.AssetId;
            Color = appointmentAssetRelation.Color;
            DisplayPriority = appointmentAssetRelation.DisplayPriority;
        }

        public int AssetId { get; set; }
        public SlotColor Color { get; set; }
        public int DisplayPriority { get; set; }
    }
}
