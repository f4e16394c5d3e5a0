/*
 * Pairs a PhoneNumberType value with a text label; the constructor sets both, and both remain
 * settable afterwards.
 */
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Models.Local
{
    public class PhoneTypeOption
    {
        public PhoneTypeOption(PhoneNumberType type, string label)
        {
            Type = type;
            Label = label;
        }

        public PhoneNumberType Type { get; set; }
        public string Label { get; set; }
    }
}
