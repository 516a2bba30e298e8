/*
 * Groups the per-project units and GD&T profiles as read-only references.
 */
namespace UI.Interfaces.Data {
    public interface IProjectSettings {
        IFacadeUnitsProfile UnitsProfile { get; }
        IGDTProfile GDTProfile { get; }
    }
}
