namespace LannoTix.Core.Interfaces.ViewModels
{
    public interface IHavePhysicianName
    {
        /// <summary>
        /// The id of the physician or group whose name PhysicianName returns.
        /// </summary>
        string PhysicianId { get; }
        /// <summary>
        /// Renvoi le nom du praticien ou du groupe de praticiens
        /// </summary>
        string PhysicianName { get; }
    }
}
