/*
 * A component selection held as a thread-safe list of unsigned 64-bit indices, with removal of a
 * given set of indices.
 */
using System.Collections.Generic;
using GARSALIA.Core;

namespace UI.Interfaces.Data {
    public interface IIndexBasedComponentSelection : IComponentSelection {
        GarsaliaThreadSafeList<ulong> SelectedIndicies { get; }
        void RemoveIndicies(IEnumerable<ulong> toRemove);
    }
}
