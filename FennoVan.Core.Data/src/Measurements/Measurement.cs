/*
 * A Measurement is a VisualItem carrying measurement info and a fit error. Its subclasses add a
 * tool key and joint set for calibration points, or a point count for tiles and clouds.
 */
using System;
using FennoVan.Core.Data.Fitting;
using FennoVan.Core.Data.Measurements.Infos;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Measurements;

[Serializable]
public class Measurement : VisualItem
{
    public MeasurementInfo Info { get; set; }
    public FitError FitError { get; set; }
}

[Serializable]
public class PointSingle : Measurement
{
}

[Serializable]
public class PointCalibration : PointSingle
{
    /// <summary>
    /// Refers to the tool by BfKey rather than by object, paired with the joint values recorded for
    /// this point.
    /// </summary>
    public BfKey Tool { get; set; }
    public JointSet JointSet { get; set; }
}

[Serializable]
public class PointTile : Measurement
{
    public int PointCount { get; set; }
}

[Serializable]
public class PointCloud : Measurement
{
    public int PointCount { get; set; }
}
