/*
 * An index-based selection over a cloud toy that also offers ReduceToBestPoint and reports the
 * selected points in world coordinates.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Data {
    public interface ICloudSelection : IIndexBasedComponentSelection {
        CloudToy CloudToy { get; }
        void ReduceToBestPoint();
        List<NPoint> SelectedPointsInWorld { get; }
    }
}
