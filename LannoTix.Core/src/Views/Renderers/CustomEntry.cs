/*
 * Entry with three flags: hide borders, remove the underline and disable autocorrect. The class
 * itself does not act on them. Each setter only stores the value and raises PropertyChanged when
 * the value really changes, so setting the same value twice raises one event.
 */
namespace LannoTix.Core.Views.Renderers;

public class CustomEntry : Entry
{
    private bool _hideBorders;

    /// <summary>
    ///     Masquer la bordure de l'entrée sous Android
    /// </summary>
    public bool HideBorders
    {
        get => _hideBorders;
        set
        {
            if (_hideBorders == value)
                return;
            _hideBorders = value;
            OnPropertyChanged();
        }
    }

    private bool _removeUnderLine;

    /// <summary>
    ///     Supprimer le trait qui souligne l'entrée
    /// </summary>
    public bool RemoveUnderLine
    {
        get => _removeUnderLine;
        set
        {
            if (_removeUnderLine == value)
                return;
            _removeUnderLine = value;
            OnPropertyChanged();
        }
    }

    private bool _disableAutoCorrect;

    /// <summary>
    /// Follows the same store-and-notify pattern as the two flags above.
    /// </summary>
    public bool DisableAutoCorrect
    {
        get => _disableAutoCorrect;
        set
        {
            if (_disableAutoCorrect == value)
                return;
            _disableAutoCorrect = value;
            OnPropertyChanged();
        }
    }
}
