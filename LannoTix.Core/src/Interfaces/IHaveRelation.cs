/*
 * Marks types that expose a read-only physician-patient relation.
 */
using LannoTix.Core.Models.Db;
namespace LannoTix.Core.Interfaces;

public interface IHaveRelation{
    
    PhysicianPatientRelation Relation { get; }
}
