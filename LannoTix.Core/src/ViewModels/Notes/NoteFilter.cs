/*
 * Note list filters: Today 0, Mine 1, Patients 2.
 */
namespace LannoTix.Core.ViewModels.Notes;

public enum NoteFilter
{
    Today,
    Mine,
    Patients,
}
