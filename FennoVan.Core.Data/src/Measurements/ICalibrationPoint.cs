/*
 * Calibration point contract: a tool key, a 6D flag, an absolute transform, a joint set and a
 * settable fit error.
 */
using FennoVan.Core.Data.Fitting;
using FennoVan.Core.Data.Modelling;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Measurements
{
  public interface ICalibrationPoint
  {
    BfKey GetTool();

    bool Is6D { get; }

    Transform AbsoluteTransform { get; }

    JointSet JointSet { get; }

    FitError FitError { get; set; }
  }
}
