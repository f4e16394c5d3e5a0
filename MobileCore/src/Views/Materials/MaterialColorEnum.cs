/*
 * Numbers every Material Design palette shade and then the theme colors, with implicit consecutive
 * values, and lets XAML name a color either way through EnumTypeConverter, so Color="Blue700" and
 * Color=77 give the same value. The list runs in four blocks: palette shades and the two primaries
 * (0–255), transparency variants (256–269), a foreground twin of each of the first 256 values
 * (270–525), then named theme colors (526–563). Since only position sets a value, inserting or
 * removing a member anywhere renumbers every later one.
 */
using System.ComponentModel;
using Mobile.Core.Views.AwesomeV6;

namespace Mobile.Core.Views.Materials
{
    /// <summary>
    /// Couleurs de la palette Material Design et couleurs du thème. Les valeurs suivent l'ordre de la
    /// table de LannoTix.Core.Helpers.MaterialHelper, car des vues écrivent la couleur par son numéro
    /// (77 = Blue700, 128 = Green200, 131 = Green500, 235 = Grey100, 239 = Grey500) ; les couleurs du
    /// thème viennent ensuite. Ne pas réordonner.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter<MaterialColorEnum>))]
    public enum MaterialColorEnum
    {
        /// <summary>
        /// Red50 = 0 anchors the count. Each full hue row holds fourteen shades (50, 100 to 900,
        /// then A100, A200, A400, A700), so Red spans 0–13 and a hue's first shade sits at 14 × its
        /// row index, as in Pink50 = 14.
        /// </summary>
        Red50 = 0, Red100, Red200, Red300, Red400, Red500, Red600, Red700, Red800, Red900, RedA100, RedA200, RedA400, RedA700,
        Pink50, Pink100, Pink200, Pink300, Pink400, Pink500, Pink600, Pink700, Pink800, Pink900, PinkA100, PinkA200, PinkA400, PinkA700,
        Purple50, Purple100, Purple200, Purple300, Purple400, Purple500, Purple600, Purple700, Purple800, Purple900, PurpleA100, PurpleA200, PurpleA400, PurpleA700,
        DeepPurple50, DeepPurple100, DeepPurple200, DeepPurple300, DeepPurple400, DeepPurple500, DeepPurple600, DeepPurple700, DeepPurple800, DeepPurple900, DeepPurpleA100, DeepPurpleA200, DeepPurpleA400, DeepPurpleA700,
        Indigo50, Indigo100, Indigo200, Indigo300, Indigo400, Indigo500, Indigo600, Indigo700, Indigo800, Indigo900, IndigoA100, IndigoA200, IndigoA400, IndigoA700,
        /// <summary>
        /// Blue starts at 5 × 14 = 70, so Blue700 is 70 + 7 = 77 and BlueA400 is 80.
        /// </summary>
        Blue50, Blue100, Blue200, Blue300, Blue400, Blue500, Blue600, Blue700, Blue800, Blue900, BlueA100, BlueA200, BlueA400, BlueA700,
        LightBlue50, LightBlue100, LightBlue200, LightBlue300, LightBlue400, LightBlue500, LightBlue600, LightBlue700, LightBlue800, LightBlue900, LightBlueA100, LightBlueA200, LightBlueA400, LightBlueA700,
        Cyan50, Cyan100, Cyan200, Cyan300, Cyan400, Cyan500, Cyan600, Cyan700, Cyan800, Cyan900, CyanA100, CyanA200, CyanA400, CyanA700,
        Teal50, Teal100, Teal200, Teal300, Teal400, Teal500, Teal600, Teal700, Teal800, Teal900, TealA100, TealA200, TealA400, TealA700,
        /// <summary>
        /// Green starts at 9 × 14 = 126, giving Green200 = 128 and Green500 = 131, two of the
        /// numbers views write directly.
        /// </summary>
        Green50, Green100, Green200, Green300, Green400, Green500, Green600, Green700, Green800, Green900, GreenA100, GreenA200, GreenA400, GreenA700,
        LightGreen50, LightGreen100, LightGreen200, LightGreen300, LightGreen400, LightGreen500, LightGreen600, LightGreen700, LightGreen800, LightGreen900, LightGreenA100, LightGreenA200, LightGreenA400, LightGreenA700,
        Lime50, Lime100, Lime200, Lime300, Lime400, Lime500, Lime600, Lime700, Lime800, Lime900, LimeA100, LimeA200, LimeA400, LimeA700,
        Yellow50, Yellow100, Yellow200, Yellow300, Yellow400, Yellow500, Yellow600, Yellow700, Yellow800, Yellow900, YellowA100, YellowA200, YellowA400, YellowA700,
        Amber50, Amber100, Amber200, Amber300, Amber400, Amber500, Amber600, Amber700, Amber800, Amber900, AmberA100, AmberA200, AmberA400, AmberA700,
        Orange50, Orange100, Orange200, Orange300, Orange400, Orange500, Orange600, Orange700, Orange800, Orange900, OrangeA100, OrangeA200, OrangeA400, OrangeA700,
        /// <summary>
        /// DeepOrange ends the fourteen-shade hues at 223; the rows below have no accent shades.
        /// </summary>
        DeepOrange50, DeepOrange100, DeepOrange200, DeepOrange300, DeepOrange400, DeepOrange500, DeepOrange600, DeepOrange700, DeepOrange800, DeepOrange900, DeepOrangeA100, DeepOrangeA200, DeepOrangeA400, DeepOrangeA700,
        /// <summary>
        /// Brown, Grey and BlueGrey have only ten shades each, so from here the 14 × row rule no
        /// longer holds: Brown50 = 224, Grey50 = 234, BlueGrey50 = 244.
        /// </summary>
        Brown50, Brown100, Brown200, Brown300, Brown400, Brown500, Brown600, Brown700, Brown800, Brown900,
        /// <summary>
        /// Grey100 = 235 and Grey500 = 239, both written by number in views.
        /// </summary>
        Grey50, Grey100, Grey200, Grey300, Grey400, Grey500, Grey600, Grey700, Grey800, Grey900,
        BlueGrey50, BlueGrey100, BlueGrey200, BlueGrey300, BlueGrey400, BlueGrey500, BlueGrey600, BlueGrey700, BlueGrey800, BlueGrey900,
        /// <summary>
        /// BlackPrimary = 254 and GreyPrimary = 255 close the first 256 values, the range that the
        /// foreground block mirrors.
        /// </summary>
        BlackPrimary, GreyPrimary,
        /// <summary>
        /// These transparency variants take 256–265; the number in each name sets no value.
        /// </summary>
        BlackPrimary12, BlackPrimary26, BlackPrimary38, BlackPrimary54, WhitePrimary0, WhitePrimary4, WhitePrimary12, WhitePrimary30, WhitePrimary38, WhitePrimary70,
        /// <summary>
        /// These four take 266–269 and, like the row above, have no Foreground counterpart.
        /// </summary>
        BlackSecondary0, WhiteSecondary10, WhiteSecondary30, WhiteSecondary50,
        /// <summary>
        /// Foreground members repeat the first 256 values in the same order, offset by 270:
        /// Red50Foreground = 270, Red700Foreground = 277. Changing the palette rows without
        /// mirroring the change here breaks that offset.
        /// </summary>
        Red50Foreground, Red100Foreground, Red200Foreground, Red300Foreground, Red400Foreground, Red500Foreground, Red600Foreground, Red700Foreground, Red800Foreground, Red900Foreground, RedA100Foreground, RedA200Foreground, RedA400Foreground, RedA700Foreground,
        Pink50Foreground, Pink100Foreground, Pink200Foreground, Pink300Foreground, Pink400Foreground, Pink500Foreground, Pink600Foreground, Pink700Foreground, Pink800Foreground, Pink900Foreground, PinkA100Foreground, PinkA200Foreground, PinkA400Foreground, PinkA700Foreground,
        Purple50Foreground, Purple100Foreground, Purple200Foreground, Purple300Foreground, Purple400Foreground, Purple500Foreground, Purple600Foreground, Purple700Foreground, Purple800Foreground, Purple900Foreground, PurpleA100Foreground, PurpleA200Foreground, PurpleA400Foreground, PurpleA700Foreground,
        DeepPurple50Foreground, DeepPurple100Foreground, DeepPurple200Foreground, DeepPurple300Foreground, DeepPurple400Foreground, DeepPurple500Foreground, DeepPurple600Foreground, DeepPurple700Foreground, DeepPurple800Foreground, DeepPurple900Foreground, DeepPurpleA100Foreground, DeepPurpleA200Foreground, DeepPurpleA400Foreground, DeepPurpleA700Foreground,
        Indigo50Foreground, Indigo100Foreground, Indigo200Foreground, Indigo300Foreground, Indigo400Foreground, Indigo500Foreground, Indigo600Foreground, Indigo700Foreground, Indigo800Foreground, Indigo900Foreground, IndigoA100Foreground, IndigoA200Foreground, IndigoA400Foreground, IndigoA700Foreground,
        /// <summary>
        /// Blue700Foreground = 77 + 270 = 347.
        /// </summary>
        Blue50Foreground, Blue100Foreground, Blue200Foreground, Blue300Foreground, Blue400Foreground, Blue500Foreground, Blue600Foreground, Blue700Foreground, Blue800Foreground, Blue900Foreground, BlueA100Foreground, BlueA200Foreground, BlueA400Foreground, BlueA700Foreground,
        LightBlue50Foreground, LightBlue100Foreground, LightBlue200Foreground, LightBlue300Foreground, LightBlue400Foreground, LightBlue500Foreground, LightBlue600Foreground, LightBlue700Foreground, LightBlue800Foreground, LightBlue900Foreground, LightBlueA100Foreground, LightBlueA200Foreground, LightBlueA400Foreground, LightBlueA700Foreground,
        Cyan50Foreground, Cyan100Foreground, Cyan200Foreground, Cyan300Foreground, Cyan400Foreground, Cyan500Foreground, Cyan600Foreground, Cyan700Foreground, Cyan800Foreground, Cyan900Foreground, CyanA100Foreground, CyanA200Foreground, CyanA400Foreground, CyanA700Foreground,
        Teal50Foreground, Teal100Foreground, Teal200Foreground, Teal300Foreground, Teal400Foreground, Teal500Foreground, Teal600Foreground, Teal700Foreground, Teal800Foreground, Teal900Foreground, TealA100Foreground, TealA200Foreground, TealA400Foreground, TealA700Foreground,
        /// <summary>
        /// Green500Foreground = 131 + 270 = 401.
        /// </summary>
        Green50Foreground, Green100Foreground, Green200Foreground, Green300Foreground, Green400Foreground, Green500Foreground, Green600Foreground, Green700Foreground, Green800Foreground, Green900Foreground, GreenA100Foreground, GreenA200Foreground, GreenA400Foreground, GreenA700Foreground,
        LightGreen50Foreground, LightGreen100Foreground, LightGreen200Foreground, LightGreen300Foreground, LightGreen400Foreground, LightGreen500Foreground, LightGreen600Foreground, LightGreen700Foreground, LightGreen800Foreground, LightGreen900Foreground, LightGreenA100Foreground, LightGreenA200Foreground, LightGreenA400Foreground, LightGreenA700Foreground,
        Lime50Foreground, Lime100Foreground, Lime200Foreground, Lime300Foreground, Lime400Foreground, Lime500Foreground, Lime600Foreground, Lime700Foreground, Lime800Foreground, Lime900Foreground, LimeA100Foreground, LimeA200Foreground, LimeA400Foreground, LimeA700Foreground,
        Yellow50Foreground, Yellow100Foreground, Yellow200Foreground, Yellow300Foreground, Yellow400Foreground, Yellow500Foreground, Yellow600Foreground, Yellow700Foreground, Yellow800Foreground, Yellow900Foreground, YellowA100Foreground, YellowA200Foreground, YellowA400Foreground, YellowA700Foreground,
        Amber50Foreground, Amber100Foreground, Amber200Foreground, Amber300Foreground, Amber400Foreground, Amber500Foreground, Amber600Foreground, Amber700Foreground, Amber800Foreground, Amber900Foreground, AmberA100Foreground, AmberA200Foreground, AmberA400Foreground, AmberA700Foreground,
        Orange50Foreground, Orange100Foreground, Orange200Foreground, Orange300Foreground, Orange400Foreground, Orange500Foreground, Orange600Foreground, Orange700Foreground, Orange800Foreground, Orange900Foreground, OrangeA100Foreground, OrangeA200Foreground, OrangeA400Foreground, OrangeA700Foreground,
        DeepOrange50Foreground, DeepOrange100Foreground, DeepOrange200Foreground, DeepOrange300Foreground, DeepOrange400Foreground, DeepOrange500Foreground, DeepOrange600Foreground, DeepOrange700Foreground, DeepOrange800Foreground, DeepOrange900Foreground, DeepOrangeA100Foreground, DeepOrangeA200Foreground, DeepOrangeA400Foreground, DeepOrangeA700Foreground,
        /// <summary>
        /// These three foreground rows keep ten shades each, matching their palette rows, so
        /// Grey100Foreground = 235 + 270 = 505.
        /// </summary>
        Brown50Foreground, Brown100Foreground, Brown200Foreground, Brown300Foreground, Brown400Foreground, Brown500Foreground, Brown600Foreground, Brown700Foreground, Brown800Foreground, Brown900Foreground,
        Grey50Foreground, Grey100Foreground, Grey200Foreground, Grey300Foreground, Grey400Foreground, Grey500Foreground, Grey600Foreground, Grey700Foreground, Grey800Foreground, Grey900Foreground,
        BlueGrey50Foreground, BlueGrey100Foreground, BlueGrey200Foreground, BlueGrey300Foreground, BlueGrey400Foreground, BlueGrey500Foreground, BlueGrey600Foreground, BlueGrey700Foreground, BlueGrey800Foreground, BlueGrey900Foreground,
        /// <summary>
        /// BlackForeground = 524 and GreyForeground = 525 are the twins of BlackPrimary and
        /// GreyPrimary and end the mirrored block.
        /// </summary>
        BlackForeground, GreyForeground,
        /// <summary>
        /// Theme colors start at 526. Names such as Blue, Cyan or BlueA400_2 are separate members
        /// with their own numbers (Blue = 528, BlueA400_2 = 529), not aliases of palette shades
        /// such as Blue500 or BlueA400 (80).
        /// </summary>
        _200, Auxiliar, Blue, BlueA400_2, Body, ButtonSecondary, ColorError, Cyan, DARK_BLUE_100, DARK_BLUE_70,
        /// <summary>
        /// Gray50 = 537 differs from Grey50 = 234, and Grey_300 = 540 from Grey300 = 237; name
        /// parsing matches case and spelling exactly, so each spelling picks its own member.
        /// </summary>
        ErrorDark, Gray50, GrayDarken30Color, Green, Grey_300, Indigo, M3_Primary_30, MaterialMain900, MaterialOrange400,
        /// <summary>
        /// Primary = 548 and Red = 553 here, and Orange_900 = 547 is not Orange900 = 205.
        /// </summary>
        OnPrimary, OnSurface, Orange_900, Primary, Primary200, Primary500, Primary_Purple, PrimaryVariant, Red, RemoveColor,
        /// <summary>
        /// YellowA400_2 = 563 is the last value; a numeric string beyond it still parses through
        /// Enum.Parse into a value with no member name.
        /// </summary>
        Secondary, Secondary50, Silver, Success500, Surface500, Ui, White, WhiteA700, YellowA400_2,
    }
}
