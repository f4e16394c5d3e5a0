/*
 * Names the generic Grouping of patients under a string key, passing key and items straight to its
 * base.
 */
using System.Collections.Generic;
using Mobile.Core.Models;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.ViewModels.Patients
{
    public class PatientGrouping : Grouping<string, Patient>
    {
        public PatientGrouping(string key, IEnumerable<Patient> items) : base(key, items)
        {
        }
    }
}
