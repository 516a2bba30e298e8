namespace LanreFen.FennoVan.Core.Interfaces.Settings
{
    /// <summary>
    /// Marker for every settings group (collision, planning, simulation, graphics ...).
    /// </summary>
    public interface IBaseSettings
    {
    }

    /// <summary>
    /// Simulation settings group.
    /// </summary>
    public interface ISimSettings : IBaseSettings
    {
    }
}
