/*
 * Phone book contract that syncs patients as contacts: add, add-or-update, delete the given
 * patients, or delete all.
 */
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Interfaces;

public interface IPhoneBookApi{
    void AddContacts(IEnumerable<Patient> patients); 
    void AddOrUpdateContacts(IEnumerable<Patient> patients);
    void DeleteContacts(IEnumerable<Patient> patients);
    void DeleteAllContacts(); 
}
