using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Patients;

namespace LannoTix.Core.Interfaces.Views
{
    /// <summary>
    /// Page qui gère la selection d'un patient dans la liste des patients
    /// </summary>
    public interface ICanSelectPatient
    {
        /// <summary>
        /// Le patient sélectionné dans la list view
        /// </summary>
        SelectPatientViewModel SelectPatient { get; }
    }
}
