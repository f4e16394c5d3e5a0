/*
 * Takes the motive id and slot color from a MotiveAppointmentRelation at construction, giving a
 * flat object with no link back to the relation.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Models.Agenda
{
    public class AppointmentMotiveSlot
    {
        public AppointmentMotiveSlot(MotiveAppointmentRelation motiveAppointmentRelation)
        {
            MotiveId = motiveAppointmentRelation.MotiveId;
            Color = motiveAppointmentRelation.Color;
        }
        public int MotiveId { get; set; }
        public SlotColor Color { get; set; }
    }
}
