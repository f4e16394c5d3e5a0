/*
 * Scrollable error view whose button click starts an upload through the bound error view model.
 */
using System;
using Microsoft.Maui.Controls;
using LannoTix.Core.ViewModels.Sync;

namespace LannoTix.Core.Views.WPF.SyncViews
{
    public partial class SyncErrorView : ScrollView
    {
        public SyncErrorView()
        {
            InitializeComponent();
        }

        private async void UploadDataFilesButton_OnClicked(object sender, EventArgs e)
        {
            // A missing binding context casts to null and is skipped below, while a context of
            // another type throws here.
            var errorViewModel = (ErrorViewModel)BindingContext;
            if(errorViewModel != null)
            {
                await errorViewModel.UploadViewModel.Upload();
            }
        }
    }
}
