/*
 * Checks and applies item renames, and registers or unregisters items for unique-name checks.
 */
namespace FennoVan.Backend.Model.Interfaces
{
    public interface IUniqueNamesService
    {
        bool CanRenameTo(Item item, string name);
        void UpdateName(Item item, string name);

        void RegisterAndAssertUniqueName(Item item);
        void Unregister(Item item);
    }
}
