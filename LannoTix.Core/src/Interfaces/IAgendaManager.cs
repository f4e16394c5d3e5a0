/*
 * Agenda store contract: delete, create, or create-or-update from appointments; the Async-named
 * methods return void, so callers cannot await them.
 */
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Interfaces;

public interface IAgendaManager{
    void DeleteStoreAsync() ;
    void CreateStoreAsync() ;
    void CreateOrUpdateStoreAsync(IEnumerable<Appointment> appointments);
}
