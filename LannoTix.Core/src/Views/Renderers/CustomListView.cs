/*
 * ListView with an UpdateCells event that RaiseUpdateEvent fires on demand with empty arguments.
 * When no handler is attached, nothing happens.
 */
namespace LannoTix.Core.Views.Renderers;

public class CustomListView : ListView
{
    public event EventHandler UpdateCells;

    public void RaiseUpdateEvent()
    {
        UpdateCells?.Invoke(this, EventArgs.Empty);
    }
}
