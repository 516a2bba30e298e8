/*
 * Defines the two ways a link's offset can be given. TransformOffset uses a full Transform with
 * six per-axis calibrate flags. DhModifiedOffset uses four scalar parameters, each with its own
 * calibrate flag. Both point to calibration parameters by BfKey.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Modelling.Components.Offsets;

[Serializable]
public abstract class Offset : Item
{
    /// <summary>
    /// The protected constructor means only subclasses can be created, so every offset is one of
    /// the derived forms.
    /// </summary>
    protected Offset()
    {
    }
}

[Serializable]
public class TransformOffset : Offset
{
    public BfKey CalibrationParameters { get; set; }
    /// <summary>
    /// Each Calibrate flag marks one translation or rotation component of Offset, from X through
    /// Rz.
    /// </summary>
    public bool CalibrateX { get; set; }
    public bool CalibrateY { get; set; }
    public bool CalibrateZ { get; set; }
    public bool CalibrateRx { get; set; }
    public bool CalibrateRy { get; set; }
    public bool CalibrateRz { get; set; }

    public Transform Offset { get; set; }
}

[Serializable]
public class DhModifiedOffset : Offset
{
    public BfKey CalibrationParameters { get; set; }
    /// <summary>
    /// Each parameter is paired with the Calibrate flag that sits next to it.
    /// </summary>
    public bool CalibrateA { get; set; }
    public double A { get; set; }
    public bool CalibrateAlpha { get; set; }
    public double Alpha { get; set; }
    public bool CalibrateD { get; set; }
    public double D { get; set; }
    public bool CalibrateTheta { get; set; }
    public double Theta { get; set; }
}
