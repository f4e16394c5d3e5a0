/*
 * Loads one prescriber by id into an editable PrescriberViewModel with a display title, then sends
 * the edited data back through the prescriber web service. Initialize must complete before Update,
 * because Update reads PrescriberViewModel without a null check. The repository is resolved once
 * per instance, while the web service is resolved anew on each Update call.
 */
using Microsoft.Maui.Controls;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Prescriptions;
using Mobile.Core.Exceptions;
using Mobile.Core.Helpers;
using System.Threading.Tasks;

namespace LannoTix.Core.ViewModels.Prescribers;

internal class PrescriberEditViewModel : PageViewModelBase
{
    private readonly PrescriberRepository _prescriberRepository = MobileUnity.Resolve<PrescriberRepository>();

    private PrescriberViewModel _prescriberViewModel;
    public PrescriberViewModel PrescriberViewModel
    {
        get => _prescriberViewModel;
        set
        {
            // Skips the assignment and the change notification when the same or an equal view
            // model is set again.
            if (Equals(_prescriberViewModel, value))
            {
                return;
            }
            _prescriberViewModel = value;
            RaisePropertyChanged();
        }
    }

    private string _title;
    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value))
            {
                return;
            }
            _title = value;
            RaisePropertyChanged();
        }
    }

    public async Task Initialize(int id)
    {
        var prescriber = await _prescriberRepository.One(id);
        PrescriberViewModel = new PrescriberViewModel(prescriber);
        // The last name comes first, joined by a space: LastName "A" and FirstName "B" give "A B";
        // a null prescriber falls back to the fixed label.
        Title = prescriber != null ? $"{prescriber.LastName} {prescriber.FirstName}" : "Prescripteur";
    }

    public async Task<bool> Update()
    {
        var prescriber = PrescriberViewModel.ToPrescriber();
        var prescriberService = MobileUnity.Resolve<IPrescriberWebService>();
        await prescriberService.Update(prescriber);
        // The outcome is read from the service's IsSuccess state after the awaited call, not from
        // a returned value.
        if (prescriberService.IsSuccess)
        {
            return true;
        }
        // On failure the service itself is handed to the message box so its error can be shown,
        // and false tells the caller the update did not go through.
        MessageBox.SetMessage(prescriberService);
        return false;
    }
}
