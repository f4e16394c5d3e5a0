/*
 * Holds one integer in a public field, which can be passed by ref.
 */
namespace LannoTix.Core.Models.Ui;
public class ButtonLock
{
    public int Lock;
}
