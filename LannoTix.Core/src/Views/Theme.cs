/*
 * Holds the app's fixed colour palette as static readonly fields, each built once when the class
 * is first used, from a hex string, from 0–255 RGBA components, or, for the holiday colour, from a
 * string that a helper produces from a material-colour enum value. The alias on this line makes
 * every `Color` field here the MAUI Graphics type, the same type as the fields declared with the
 * fully qualified name.
 */
using Color = Microsoft.Maui.Graphics.Color;
using LannoTix.Core.Helpers;
using Mobile.Core.Views.Materials;

namespace LannoTix.Core.Views
{
    public static class Theme
    {

        /// <summary>
        /// Six-digit hex strings, with or without a leading '#', are read as opaque RGB, and letter
        /// case does not matter, so "3ec3ef" here and "3EC3EF" in ThemeColor and BarTintColor give
        /// the same colour.
        /// </summary>
        public readonly static Color BarBackgroundColor = Color.FromArgb("3ec3ef");
        public readonly static Color ThemePlaceholderColor = Color.FromArgb("9ce0f7");
        public readonly static Color ThemeColor = Color.FromArgb("3EC3EF");
        public readonly static Color LoginButtonBackground = Color.FromArgb("dbf4fc");
        public readonly static Color LoginButtonColor = Color.FromArgb("0f8eb8");
        /// <summary>
        /// The integer overload takes 0–255 per channel, and an alpha of 255 makes the colour fully
        /// opaque.
        /// </summary>
        public readonly static Color BackgroundColor = Color.FromRgba(250, 254, 255, 255);
        public readonly static Color BackgroundDarkColor = Color.FromArgb("040607");
        public readonly static Color CellBackgroundColor = Color.FromRgba(219, 244, 252, 255);
        public readonly static Color CellForegroundColor = Color.FromRgba(0, 0, 0, 255);
        public readonly static Color CellSubTitleColor = Color.FromRgba(125, 125, 125, 255);
        public readonly static Color MessageLightColor = Color.FromRgba(172, 230, 248, 255);
		/// <summary>
		/// MaterialHelper.EnumToString turns the enum member into the string that FromArgb then
		/// parses, so this colour follows whatever value that helper maps LightGreen300 to.
		/// </summary>
		public readonly static Color HolidayColor = Microsoft.Maui.Graphics.Color.FromArgb(MaterialHelper.EnumToString(MaterialColorEnum.LightGreen300));
		public readonly static Color WeekendColor = Color.FromArgb("#f0f0f0");
        public readonly static Color LoginTextColor = Color.FromRgba(255, 255, 255, 255);
        /// <summary>
        /// FormTextColor and MenuBackgroundColor share "063a4a", and FormBackgroundColor and
        /// SeparatorColor share "bbeaf9", so changing one of a pair does not change the other.
        /// </summary>
        public readonly static Color FormTextColor = Color.FromArgb("063a4a");
		public readonly static Color FormBackgroundColor = Color.FromArgb("bbeaf9");
        public readonly static Color TitleColor = Color.FromRgba(47, 146, 254, 255);
        public readonly static Color IconColor = Color.FromArgb("2F92FE");
        public readonly static Color BarTintColor = Color.FromArgb("3EC3EF");
        public readonly static Color SeparatorColor = Color.FromArgb("bbeaf9");
        public readonly static Color MenuBackgroundColor = Color.FromArgb("063a4a");
        public readonly static Color MenuButtonBackgroundColor = Color.FromArgb("095369");
        public readonly static Color LinkColor = Color.FromArgb("007AFF");
        public readonly static Color SucceedColor = Color.FromArgb("6FAD47");
        public readonly static Color ErrorColor = Color.FromArgb("BE1E2D");
        public readonly static Color InfoColor = Color.FromArgb("009FE2");
        public readonly static Color TextColor = Color.FromArgb("8FE4FF");
        public readonly static Color ContrastedBackgroundColor = Color.FromArgb("243940");
        /// <summary>
        /// Primary, PrimaryDark, PrimaryLight and Accent keep the '#' prefix, which FromArgb
        /// accepts just as it accepts the bare six-digit strings above.
        /// </summary>
        public readonly static Microsoft.Maui.Graphics.Color Primary = Microsoft.Maui.Graphics.Color.FromArgb("#03A9F4");
        public readonly static Microsoft.Maui.Graphics.Color PrimaryMono = Microsoft.Maui.Graphics.Color.FromArgb("015174");
        public readonly static Microsoft.Maui.Graphics.Color PrimaryDark = Microsoft.Maui.Graphics.Color.FromArgb("#0288D1");
        public readonly static Microsoft.Maui.Graphics.Color PrimaryLight = Microsoft.Maui.Graphics.Color.FromArgb("#B3E5FC");
        public readonly static Microsoft.Maui.Graphics.Color Accent = Microsoft.Maui.Graphics.Color.FromArgb("#8BC34A");
        public readonly static Color PrimaryText = Color.FromArgb("#212121");
        public readonly static Color SecondaryText = Color.FromArgb("#757575");
        public readonly static Color DividerColor = Color.FromArgb("#BDBDBD");
        public readonly static Color NoInfoColor = Color.FromArgb("ACE6F8");
		public readonly static Color BoxGrayColor = Color.FromArgb("#e1e1e1");
		public readonly static Color BoxGreenColor = Color.FromArgb("#4fe832");
		public readonly static Color BoxBlueColor = Color.FromArgb("#3ec4ef");
		public readonly static Color CalendarHeaderColor = Color.FromArgb("#3c3c3c");
        public readonly static Color CalendarBorderColor = Color.FromArgb("#cccccc");
    }
}
