using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// A thing that could populate a data set.
    /// </summary>
    public interface IExportablePoints
    {
        /// <summary>
        /// This class supports Exporting.  From the perspective
        /// of the class that needs the points, this method will
        /// give me the list of points the caller will put in
        /// the IEnumerable that I need for export.
        /// </summary>
        (List<PointToy> ptToyList, List<NPoint> cloudPointList) GetPointsForExport();
    }
}
