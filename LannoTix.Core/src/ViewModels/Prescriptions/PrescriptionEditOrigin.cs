/*
 * Where a prescription edit starts; NewPrescriptionToBill is 0, the default.
 */
namespace LannoTix.Core.ViewModels.Prescriptions;

public enum PrescriptionEditOrigin
{
    NewPrescriptionToBill,
    NewPrescriptionFromSelector,
    PrescriptionEdit,
}
