/*
 * Empty page view model whose behavior comes entirely from PageViewModelBase.
 */
using Mobile.Core.Helpers;

namespace LannoTix.Core.ViewModels.Sync;

public class SendFilesViewModel : PageViewModelBase
{
    
}
