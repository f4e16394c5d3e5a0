using System;
using System.Threading.Tasks;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls;

/// <summary>
/// Entrée d'un ExpandableMenu : libellé, icône, case de la grille (Top = ligne, Left = colonne) et
/// action lancée au toucher.
/// </summary>
public class ExpandableMenuItem
{
    public string Text { get; set; }

    public AwesomeCharV6 Icon { get; set; }

    public int Top { get; set; }

    public int Left { get; set; }

    public Func<Task> ActionAsync { get; set; }
}
