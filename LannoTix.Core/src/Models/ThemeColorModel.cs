/*
 * Names a color theme for appointment slots. SlotColor and Name are fixed at construction, while
 * each slot status has a settable color string and a text color string; Available has only one.
 */
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Models
{
    public class ThemeColorModel : IThemeColorModel
    {
        public SlotColor SlotColor { get; }
        public string Name { get; }
        
        /// <summary>
        /// Status colors are plain strings, so their format is set by whoever fills them.
        /// </summary>
        public string Confirmed { get; set; }
        public string ConfirmedText { get; set; }
        public string ToBeConfirmed { get; set; }
        public string ToBeConfirmedText { get; set; }
        public string ToBeCancelled { get; set; }
        public string ToBeCancelledText { get; set; }
        public string Cancelled { get; set; }
        public string CancelledText { get; set; }
        public string Available { get; set; }
        
        public ThemeColorModel(SlotColor slotColor, string name)
        {
            SlotColor = slotColor;
            Name = name;
        }
    }
}
