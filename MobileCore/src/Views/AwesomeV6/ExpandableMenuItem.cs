using System;
using System.Threading.Tasks;

namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Entrée d'un menu dépliable : texte, icône, case de la grille (Top = ligne, Left = colonne)
    /// et action lancée quand on la touche.
    /// </summary>
    public class ExpandableMenuItem
    {
        public string Text { get; set; }
        public AwesomeCharV6 Icon { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
        public Func<Task> ActionAsync { get; set; }
    }
}
