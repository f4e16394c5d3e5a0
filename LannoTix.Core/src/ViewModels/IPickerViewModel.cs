/*
 * Contract pairing a Selected event with a RaiseSelected method that implementers provide.
 */
using System;

namespace LannoTix.Core.ViewModels;

public interface IPickerViewModel
{
    event EventHandler Selected;   
    void RaiseSelected();
}
