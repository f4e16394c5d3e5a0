/*
 * Empty application class; its constructor takes no arguments and does nothing.
 */
namespace Calnotia.Billing;

class App
{
    public App()
    {
    }
}
