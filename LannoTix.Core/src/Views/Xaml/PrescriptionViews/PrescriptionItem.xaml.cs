using LannoTix.Core.Interfaces.Api;

namespace LannoTix.Core.Views.Xaml.PrescriptionViews
{
    /// <summary>
    /// Ligne d'une ordonnance à facturer (BindingContext : PrescriptionBooking) : sélection, patient,
    /// séances à facturer, erreurs ; ModifyEvent demande l'édition de l'ordonnance.
    /// </summary>
    public partial class PrescriptionItem : Grid
    {
        public event EventHandler<PrescriptionBooking> ModifyEvent;

        public PrescriptionItem()
        {
            InitializeComponent();
        }

        private void ModifyButton_OnClicked(object sender, EventArgs e)
        {
            ModifyEvent?.Invoke(this, (PrescriptionBooking)BindingContext);
        }
    }
}
