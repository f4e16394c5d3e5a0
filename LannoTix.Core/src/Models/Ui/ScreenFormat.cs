/*
 * Screen size classes ordered S to Xl, valued 0 to 3.
 */
namespace LannoTix.Core.Models.Ui
{
    public enum ScreenFormat
    {
        S,
        M,
        L,
        Xl,
    }
}
