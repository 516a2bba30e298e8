/*
 * Single-method contract to schedule an update of an item.
 */
namespace FennoVan.Backend.Model.Interfaces
{
    public interface IModelUpdater
    {
        void ScheduleUpdate(Item item);
    }
}
