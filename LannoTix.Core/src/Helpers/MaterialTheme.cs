/*
 * Supplies slot colors as hex strings and turns them into Color values. GetColor picks one string
 * from a map of slot color to hex text that the caller passes in, falls back in two steps when the
 * key is absent, and builds a Color from the result. It does not read SlotColorsList.
 * SlotColorsList is a fixed palette of 27 entries, built once when the type is first used. Each
 * entry ties one SlotColor to a display label and to background and text shades for the booking
 * states, and the finished list is re-sorted by Name before it is stored.
 */
using System.Linq;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Helpers;

/// <summary>
/// Every member is static and no instance state exists, so callers reach both members through the
/// type name. Creating an instance gives access to nothing extra.
/// </summary>
public class MaterialTheme
{
    /// <summary>
    /// Returns the Color for the requested slot. It tries the requested key first, then
    /// SlotColor.Blue, then the first pair the map enumerates. Example: given a map with Red to
    /// "#F44336" and Blue to "#03A9F4", asking for Red builds from "#F44336". Asking for Green
    /// finds no Green key and falls through to Blue, so it builds from "#03A9F4". If the map has
    /// neither the requested key nor Blue, the choice depends only on enumeration order, which the
    /// interface does not tie to the key values. The map is read and never changed.
    /// </summary>
    public static Color GetColor(IReadOnlyDictionary<SlotColor, string> dictionary, SlotColor color)
    {
        // A failed TryGetValue leaves rgb null, so the Blue attempt below can overwrite it. A key
        // that is present but maps to a null string still counts as found, and that null is passed
        // on unchanged.
        if (!dictionary.TryGetValue(color, out string? rgb))
        {
            // Blue is the fixed second choice. When Blue is missing too, First() takes whatever
            // pair comes first. On an empty map First() throws InvalidOperationException, so every
            // caller must supply at least one entry.
            if (!dictionary.TryGetValue(SlotColor.Blue, out rgb))
                rgb = dictionary.First().Value;
        }
        // The chosen text, such as "#03A9F4", goes straight to Color.FromArgb with no format check
        // in this method. How a malformed or null string is handled therefore rests entirely on
        // that call.
        return Color.FromArgb(rgb);
    }

    /// <summary>
    /// Built once by the static initializer and then shared by every caller for the life of the
    /// process. Each SlotColor in the list below appears in exactly one entry, so a search by
    /// SlotColor finds at most one match. The written order is not kept. OrderBy(x =&gt; x.Name)
    /// re-sorts the entries with the default culture-aware string comparer, and because the sort is
    /// stable, entries with equal Name would keep their written order. Code that indexes the list
    /// gets the sorted position. ToList copies the result into a new list exposed only as
    /// IReadOnlyList, whose type offers no Add or Remove.
    /// </summary>
    public static readonly IReadOnlyList<IThemeColorModel> SlotColorsList =
        new List<IThemeColorModel>
        {
            new ThemeColorModel(SlotColor.Purple, "Violet")
            {
                // Each entry sets nine strings in "#RRGGBB" form, with hex digits in either case.
                // Five are backgrounds: Confirmed, ToBeConfirmed, ToBeCancelled, Cancelled and
                // Available. The first four each have a matching text color, always one of
                // "#FFFFFF", "#000000" or "#212121". Available has no paired text field, so
                // anything drawn on it needs a text color chosen elsewhere. In this Purple entry
                // the backgrounds lighten step by step, from "#9C27B0" at Confirmed to "#F3E5F5"
                // at Available. Only the two strongest shades carry white text, and the lighter
                // three use black.
                Confirmed = "#9C27B0",
                ConfirmedText = "#FFFFFF",
                ToBeConfirmed = "#BA68C8",
                ToBeConfirmedText = "#FFFFFF",
                ToBeCancelled = "#CE93D8",
                ToBeCancelledText = "#000000",
                Cancelled = "#E1BEE7",
                CancelledText = "#000000",
                Available = "#F3E5F5",
            },
            new ThemeColorModel(SlotColor.Green, "Vert")
            {
                Confirmed = "#4CAF50",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#81C784",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#A5D6A7",
                ToBeCancelledText = "#000000",
                Cancelled = "#C8E6C9",
                CancelledText = "#000000",
                Available = "#E8F5E9",
            },
            new ThemeColorModel(SlotColor.Yellow, "Jaune")
            {
                Confirmed = "#FFEB3B",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#FFF176",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#FFF59D",
                ToBeCancelledText = "#000000",
                Cancelled = "#FFF9C4",
                CancelledText = "#000000",
                Available = "#FFFDE7",
            },
            new ThemeColorModel(SlotColor.Red, "Rouge")
            {
                Confirmed = "#F44336",
                ConfirmedText = "#FFFFFF",
                ToBeConfirmed = "#E57373",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#EF9A9A",
                ToBeCancelledText = "#000000",
                Cancelled = "#FFCDD2",
                CancelledText = "#000000",
                Available = "#FFEBEE",
            },
            new ThemeColorModel(SlotColor.Orange, "Orange")
            {
                Confirmed = "#FF9800",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#FFB74D",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#FFCC80",
                ToBeCancelledText = "#000000",
                Cancelled = "#FFE0B2",
                CancelledText = "#000000",
                Available = "#FFF3E0",
            },
            new ThemeColorModel(SlotColor.PinkFuchsia, "Rose fuchsia")
            {
                Confirmed = "#E91E63",
                ConfirmedText = "#FFFFFF",
                ToBeConfirmed = "#F06292",
                ToBeConfirmedText = "#FFFFFF",
                ToBeCancelled = "#F48FB1",
                ToBeCancelledText = "#000000",
                Cancelled = "#F8BBD0",
                CancelledText = "#000000",
                Available = "#FCE4EC",
            },
            new ThemeColorModel(SlotColor.GreenApple, "Vert Pomme")
            {
                Confirmed = "#8BC34A",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#81C784",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#A5D6A7",
                ToBeCancelledText = "#000000",
                Cancelled = "#C8E6C9",
                CancelledText = "#000000",
                Available = "#E8F5E9",
            },
            new ThemeColorModel(SlotColor.Cyan, "Cyan")
            {
                Confirmed = "#00BCD4",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#4DD0E1",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#80DEEA",
                ToBeCancelledText = "#000000",
                Cancelled = "#B2EBF2",
                CancelledText = "#000000",
                Available = "#E0F7FA",
            },
            new ThemeColorModel(SlotColor.Grey, "Gris")
            {
                Confirmed = "#9E9E9E",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#BDBDBD",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#E0E0E0",
                ToBeCancelledText = "#000000",
                Cancelled = "#E0E0E0",
                CancelledText = "#000000",
                Available = "#EEEEEE",
            },
            new ThemeColorModel(SlotColor.BlueEmerald, "Bleu Émeraude")
            {
                Confirmed = "#607D8B",
                ConfirmedText = "#FFFFFF",
                ToBeConfirmed = "#90A4AE",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#B0BEC5",
                ToBeCancelledText = "#000000",
                Cancelled = "#CFD8DC",
                CancelledText = "#000000",
                Available = "#ECEFF1",
            },
            new ThemeColorModel(SlotColor.Blue, "Bleu")
            {
                Confirmed = "#03A9F4",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#4FC3F7",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#81D4FA",
                ToBeCancelledText = "#000000",
                Cancelled = "#B3E5FC",
                CancelledText = "#000000",
                Available = "#E1F5FE",
            },
            new ThemeColorModel(SlotColor.GreenChartreuse, "Vert Chartreuse")
            {
                Confirmed = "#c2f732",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#d1f963",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#d6fa76",
                ToBeCancelledText = "#212121",
                Cancelled = "#dffb94",
                CancelledText = "#212121",
                Available = "#e9fcb5",
            },
            new ThemeColorModel(SlotColor.GreenLime, "Vert Citron")
            {
                Confirmed = "#a5e55c",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#bdec88",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#c3ee92",
                ToBeCancelledText = "#000000",
                Cancelled = "#cdf1a5",
                CancelledText = "#000000",
                Available = "#def5c3",
            },
            new ThemeColorModel(SlotColor.BlueSea, "Bleu Mers du sud")
            {
                Confirmed = "#8DB7CC",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#b0cddc",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#bbd4e0",
                ToBeCancelledText = "#000000",
                Cancelled = "#c8dce6",
                CancelledText = "#000000",
                Available = "#dfebf1",
            },
            new ThemeColorModel(SlotColor.BlueSky, "Bleu Céleste")
            {
                Confirmed = "#26c4ec",
                ConfirmedText = "#000000",
                ToBeConfirmed = "#65d5f1",
                ToBeConfirmedText = "#000000",
                ToBeCancelled = "#7ddcf4",
                ToBeCancelledText = "#000000",
                Cancelled = "#93e2f6",
                CancelledText = "#000000",
                Available = "#c2effa",
            },
            new ThemeColorModel(SlotColor.BlueDuck, "Canard")
            {
                Confirmed = "#002343",
                ConfirmedText = "#FFFFFF",
                ToBeConfirmed = "#0061ba",
                ToBeConfirmedText = "#FFFFFF",
                ToBeCancelled = "#0080f4",
                ToBeCancelledText = "#FFFFFF",
                Cancelled = "#2195ff",
                CancelledText = "#FFFFFF",
                Available = "#cbe6ff",
            },
            new ThemeColorModel(SlotColor.OrangeSaffron, "Orange Safran")
            {
                Confirmed = "#f3d617",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#f6e158",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#f8e674",
                ToBeCancelledText = "#212121",
                Cancelled = "#f9ea88",
                CancelledText = "#212121",
                Available = "#fcf5c9",
            },
            new ThemeColorModel(SlotColor.GreenAlmond, "Vert Amande")
            {
                Confirmed = "#a6c988",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#b8d3a0",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#cadfb8",
                ToBeCancelledText = "#212121",
                Cancelled = "#c9deb7",
                CancelledText = "#212121",
                Available = "#e3eeda",
            },
            new ThemeColorModel(SlotColor.RedBordeaux, "Rouge Bordeaux")
            {
                Confirmed = "#411411",
                ConfirmedText = "#FFFFFF",
                ToBeConfirmed = "#922d26",
                ToBeConfirmedText = "#FFFFFF",
                ToBeCancelled = "#b4372f",
                ToBeCancelledText = "#FFFFFF",
                Cancelled = "#cd4940",
                CancelledText = "#FFFFFF",
                Available = "#e6a39e",
            },
            new ThemeColorModel(SlotColor.OrangeGrapeFruit, "Pamplemousse")
            {
                Confirmed = "#d6d175",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#e2de9c",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#e6e2a9",
                ToBeCancelledText = "#212121",
                Cancelled = "#e9e7b7",
                CancelledText = "#212121",
                Available = "#f1f0d1",
            },
            new ThemeColorModel(SlotColor.YellowChrome, "Chrome")
            {
                Confirmed = "#ffff05",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#ffff6b",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#ffff84",
                ToBeCancelledText = "#212121",
                Cancelled = "#ffff9e",
                CancelledText = "#212121",
                Available = "#ffffd1",
            },
            new ThemeColorModel(SlotColor.Pink, "Rose")
            {
                Confirmed = "#cf9dad",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#e0bfca",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#e6ccd4",
                ToBeCancelledText = "#212121",
                Cancelled = "#ebd6dd",
                CancelledText = "#212121",
                Available = "#f6edf0",
            },
            new ThemeColorModel(SlotColor.PinkCandy, "Rose bonbon")
            {
                Confirmed = "#f9429e",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#fb84c0",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#fc91c7",
                ToBeCancelledText = "#212121",
                Cancelled = "#fca5d1",
                CancelledText = "#212121",
                Available = "#fed6ea",
            },
            new ThemeColorModel(SlotColor.WhiteCream, "Blanc crème")
            {
                Confirmed = "#fcec97",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#fdf2b8",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#fdf4c2",
                ToBeCancelledText = "#212121",
                Cancelled = "#fdf5c9",
                CancelledText = "#212121",
                Available = "#fefbea",
            },
            new ThemeColorModel(SlotColor.Magenta, "Magenta foncé")
            {
                Confirmed = "#800080",
                ConfirmedText = "#FFFFFF",
                ToBeConfirmed = "#d500d5",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#d500d5",
                ToBeCancelledText = "#212121",
                Cancelled = "#ff3cff",
                CancelledText = "#212121",
                Available = "#ffb3ff",
            },
            new ThemeColorModel(SlotColor.Bronze, "Bronze")
            {
                Confirmed = "#a4842c",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#cea946",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#d8bc6f",
                ToBeCancelledText = "#212121",
                Cancelled = "#d8bc6f",
                CancelledText = "#212121",
                Available = "#e7d5a4",
            },
            new ThemeColorModel(SlotColor.Beige, "Beige")
            {
                Confirmed = "#c8ad7f",
                ConfirmedText = "#212121",
                ToBeConfirmed = "#dbcaac",
                ToBeConfirmedText = "#212121",
                ToBeCancelled = "#d7c4a3",
                ToBeCancelledText = "#212121",
                Cancelled = "#e2d3ba",
                CancelledText = "#212121",
                Available = "#ece2d2",
            },
        }
        .OrderBy(x => x.Name)
        .ToList();
}
