/*
 * Holds cubbies in a thread-safe list, with flags showing whether there is content and whether it
 * came from a cut. SetContent takes the cubbies and the cut flag together in one call. Removal of
 * specific cubbies, clearing, and clearing cut markers are separate calls.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace UI.Interfaces.Data {
    public interface IClipboardBucket {
        GarsaliaThreadSafeList<Cubby> Contents { get; }
        bool HasData { get; }
        bool FromCut { get; }
        void SetContent(IEnumerable<Cubby> cubbies, bool fromCut);
        int OnCubbiesRemoved(IEnumerable<Cubby> cubbies);
        void ClearClipboard();
        void RemoveCutMarkers();
    }
}
