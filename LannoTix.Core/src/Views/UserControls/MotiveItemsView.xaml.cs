namespace LannoTix.Core.Views.UserControls
{
    /// <summary>
    /// Liste titrée de motifs ou d'objectifs (BindingContext : MotiveItemsViewModel), une note de
    /// praticien par élément ; cachée tant que le modèle n'a pas de titre.
    /// </summary>
    public partial class MotiveItemsView : StackLayout
    {
        public MotiveItemsView()
        {
            InitializeComponent();
        }
    }
}
