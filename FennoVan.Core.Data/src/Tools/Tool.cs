/*
 * A Tool is a physical item with attachment and controller data, plus six Calibrate flags for
 * translation and rotation.
 */
using System;
using FennoVan.Core.Data.Interfaces;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Tools;

[Serializable]
public class Tool : PhysicalItem, IRelevantForPlanning
{
    public bool IsAttachedToRobot { get; set; }

    public double PickOnSurfaceOffset { get; set; }
    public int ControllerId { get; set; }

    public BfKey CalibrationParameters { get; set; }
    /// <summary>
    /// Each flag marks one component of the tool's pose, from X through Rz.
    /// </summary>
    public bool CalibrateX { get; set; }
    public bool CalibrateY { get; set; }
    public bool CalibrateZ { get; set; }
    public bool CalibrateRx { get; set; }
    public bool CalibrateRy { get; set; }
    public bool CalibrateRz { get; set; }
}
