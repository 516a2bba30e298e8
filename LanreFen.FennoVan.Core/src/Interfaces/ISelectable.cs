/*
 * Contract for objects that carry a settable selection flag.
 */
namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
