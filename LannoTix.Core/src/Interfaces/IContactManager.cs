/*
 * Contact contract with two parameterless void methods, one for a single contact and one for many.
 */
namespace LannoTix.Core.Interfaces;

public interface IContactManager{
    void AddContact(); 
    void AddContacts(); 
}
