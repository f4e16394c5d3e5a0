/*
 * Turns an integer bitmask into slot icons, where bit i selects entry i of SlotIcons. One method
 * concatenates the selected glyph strings, and the other returns each selected bit as its own
 * value.
 */
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Helpers
{
    public static class IconsHelper
    {
        /// <summary>
        /// Array position is the bit index, so reordering or inserting entries changes what stored
        /// masks mean; the 29 entries cover bits 0 to 28.
        /// </summary>
        public static AwesomeCharV6[] SlotIcons =
        [
            AwesomeV6.Icons.TruckMedical,
            AwesomeV6.Icons.Book,
            AwesomeV6.Icons.Brush,
            AwesomeV6.Icons.Baby,
            AwesomeV6.Icons.Wheelchair,
            AwesomeV6.Icons.UserDoctor,
            AwesomeV6.Icons.AmbulanceSolid,
            AwesomeV6.Icons.Pills,
            AwesomeV6.Icons.PumpMedical,
            AwesomeV6.Icons.Stethoscope,
            AwesomeV6.Icons.Hospital,
            AwesomeV6.Icons.Microscope,
            AwesomeV6.Icons.MugSaucer,
            AwesomeV6.Icons.TruckMonster,
            AwesomeV6.Icons.Mobile,
            AwesomeV6.Icons.Bus,
            AwesomeV6.Icons.ManWalking,
            AwesomeV6.Icons.Syringe,
            AwesomeV6.Icons.BellConciergeSolid,
            AwesomeV6.Icons.Utensils,
            AwesomeV6.Icons.Bone,
            AwesomeV6.Icons.Bandage,
            AwesomeV6.Icons.Tablets,
            AwesomeV6.Icons.Dumbbell,
            AwesomeV6.Icons.House,
            AwesomeV6.Icons.HeartCrack,
            AwesomeV6.Icons.UserHelmetSafety,
            (AwesomeCharV6)530,
            (AwesomeCharV6)951
        ];

        public static string? IntToIcon(this int iconInt)
        {
            if (iconInt == 0)
                return null;

            string res = string.Empty;

            // Bits above 28 are never tested, so a nonzero mask that has only such bits returns an
            // empty string rather than null; a mask of 5 yields the TruckMedical glyph followed by
            // Brush.
            for (int i = 0; i < SlotIcons.Length; i++)
            {
                if((iconInt & (1 << i)) != 0)
                    res += AwesomeV6.Icons[SlotIcons[i]];
            }

            return res;
        }

        public static int[]? IntToIconArray(this int iconInt)
        {
            if (iconInt == 0)
                return null;

            List<int> pos = [];

            for (int i = 0; i < SlotIcons.Length; i++)
            {
                // A mask of 5 yields [1, 4].
                if ((iconInt & (1 << i)) != 0)
                    pos.Add(1 << i);
            }

            return [.. pos];
        }
    }
}
