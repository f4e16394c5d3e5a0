/*
 * Hosts a newly created view T as the page content, copies its title once, gives it a reference
 * back to this page, and awaits its OnAppearing before the base page's.
 */
using System;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Views.PagesBase;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.Xaml;

class PageContainer<T> : PageBase where T : View, IContentPage, new()
{
    private readonly T _content;

    public PageContainer()
    {
        _content = new T();
        Content = _content;
        Title = _content.Title;
        _content.Page = this;
    }

    public PageContainer(object bindingContext) : this()
    {
        BindingContext = bindingContext;
    }

    protected override async void OnAppearing()
    {
        await _content.OnAppearing();
        base.OnAppearing();
    }
}
