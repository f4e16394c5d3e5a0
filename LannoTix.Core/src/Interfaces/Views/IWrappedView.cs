/*
 * A view hosted in a parent page, with a title and appearing and disappearing hooks.
 */
using LannoTix.Core.Views.PagesBase;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.Views
{
    public interface IWrappedView
    {
        string Title { get; }
        Task OnAppearing();
        Task OnDisappearing();
        ContentPageBase ParentPage { get; set; }
    }
}
