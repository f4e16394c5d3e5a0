using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.Views
{
    /// <summary>
    /// Implemented by views whose data can be reloaded by pulling down.
    /// </summary>
    public interface IHaveRefreshCommand
    {
        /// <summary>
        /// Reload data (activated from pull down)
        /// </summary>
        Task Refresh();
    }
}
