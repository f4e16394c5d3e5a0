/*
 * Declares the same three agenda store operations as IAgendaManager separately; the Async-named
 * methods return void.
 */
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Interfaces;

public interface ILocalAgendaManager{
    void DeleteStoreAsync() ;
    void CreateStoreAsync() ;
    void CreateOrUpdateStoreAsync(IEnumerable<Appointment> appointments);
}
