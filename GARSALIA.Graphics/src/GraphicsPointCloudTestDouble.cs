/*
 * Point cloud entity that keeps marker, size, clipping and performance settings as properties. Its
 * point and color methods discard their input.
 */
using System.Collections.Generic;
using System.Drawing;

using GARSALIA.Core;

namespace GARSALIA.Graphics
{
  internal class GraphicsPointCloudTestDouble : GraphicsEntityTestDouble, IGraphicsPointCloud
  {
    public CloudPointMarkerType PointMarker { get; set; }
    public double PointSize { get; set; }
    public CloudPointSizeUnits PointSizeUnits { get; set; }
    /// <summary>
    /// Null until a caller assigns it.
    /// </summary>
    public IList<GARSALIA.Geometry.Plane> ClippingPlanes { get; set; }
    public CloudPerformanceMode PerfMode { get; set; }

    public void Clear()
    {
    }

    public void Add(IList<NPoint> pts)
    {
    }

    public void SetPointColors(IList<Color> colors)
    {
    }

    public void SetPointColors(IList<ulong> pointIndices, Color color)
    {
    }

    public void RemovePointColors()
    {
    }

    /// <summary>
    /// Always 0, because Add keeps no points.
    /// </summary>
    public ulong GetPointCount()
    {
      return 0;
    }
  }
}
