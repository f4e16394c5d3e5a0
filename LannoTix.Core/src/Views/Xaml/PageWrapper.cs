/*
 * Hosts a wrapped view as a page. The page takes the view's binding context and title, and gets
 * its control template and background from application resources. It passes appearing and
 * disappearing events to the view before running the base handlers.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.Xaml;

public class PageWrapper<T> : ContentPageBase where T : View, IWrappedView, new()
{
    private readonly T _content;

    public PageWrapper() : this(new T())
    {
    }

    public PageWrapper(T content)
    {
        _content = content;
        BindingContext = content.BindingContext;
        // Only page view models get the shared template; any other context shows the view without
        // it.
        if (content.BindingContext is PageViewModelBase)
        {
            ControlTemplate = Application.Current.Resources["TemplateBase"] as ControlTemplate;
        }

        BackgroundColor = Application.Current.Resources["FormPageBackground"] as Color ?? Colors.White;
        Content = content;
        Title = content.Title;
        // Gives the view a reference to its hosting page.
        content.ParentPage = this;
    }
    protected override async void OnAppearing()
    {
        await _content.OnAppearing();
        base.OnAppearing();
    }
    protected override async void OnDisappearing()
    {
        await _content.OnDisappearing();
        base.OnDisappearing();
    }
}
