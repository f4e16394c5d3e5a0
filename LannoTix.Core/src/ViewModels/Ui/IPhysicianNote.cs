/*
 * Physician note contract that extends INotifyPropertyChanged; PhysicianColor is nullable, so a
 * note may carry no colour at all.
 */
using LannoTix.Core.Models.Enums;
using System.ComponentModel;

namespace LannoTix.Core.ViewModels.Ui;

public interface IPhysicianNote : INotifyPropertyChanged
{
    string Message { get; set; }

    string PhysicianId { get; set; }

    string PhysicianInitials { get; set; }

    SlotColor? PhysicianColor { get; set; }

    bool IsExpanded { get; set; }
}
