/*
 * A selected item that names its toy and a world-space selection ray, with an explicit equality
 * test against another selection.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace UI.Interfaces.Data {
    public interface IComponentSelection : ISelectedItem {
        Toy Toy { get; }
        Ray SelRayInWorld { get; }
        bool IsEqual(IComponentSelection compareTo);
    }
}
