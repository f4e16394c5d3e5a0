/*
 * Holds a title and a message describing a failed or incomplete operation for a view to bind to,
 * along with an optional upload view model supplied at construction. Each setter raises a change
 * notification only when the value differs. The two texts are compared ordinally, and the upload
 * view model is compared with Equals.
 */
using Mobile.Core.Helpers;
using Mobile.Core.ViewModels;

namespace LannoTix.Core.ViewModels.Sync;

public class ErrorViewModel : ViewModelBase
{
    private string _errors;
    private string _errorsTitle;
    private UploadDataFilesViewModel _uploadViewModel;

    public string Errors
    {
        get => _errors;
        set
        {
            if (string.Equals(_errors, value, StringComparison.Ordinal))
            {
                return;
            }

            _errors = value;
            RaisePropertyChanged(nameof(Errors));
        }
    }

    public string ErrorsTitle
    {
        get => _errorsTitle;
        set
        {
            if (string.Equals(_errorsTitle, value, StringComparison.Ordinal))
            {
                return;
            }

            _errorsTitle = value;
            RaisePropertyChanged(nameof(ErrorsTitle));
        }
    }

    public UploadDataFilesViewModel UploadViewModel
    {
        get => _uploadViewModel;
        set
        {
            if (Equals(_uploadViewModel, value))
            {
                return;
            }

            _uploadViewModel = value;
            RaisePropertyChanged(nameof(UploadViewModel));
        }
    }

    public ErrorViewModel()
    {
    }

    public ErrorViewModel(UploadDataFilesViewModel uploadViewModel)
    {
        UploadViewModel = uploadViewModel;
    }

    public void Reset()
    {
        Errors = null;
        ErrorsTitle = null;
    }
    
    /// <summary>
    /// Sets the title before the message, so a listener that reacts to Errors already sees the
    /// matching ErrorsTitle.
    /// </summary>
    public void SetErrors(string title, string errors)
    {
        ErrorsTitle = title;
        Errors = errors;
    }
}
