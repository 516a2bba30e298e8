/*
 * Joint is the abstract base for the joints inside links. It holds calibratable elasticity, zero
 * offset and gear ratio, each with a matching Calibrate flag, plus position and dynamic limits,
 * backlash, the current JointValue and a list of couplings. LinearJoint and RotationalJoint add no
 * members, so the subclass alone tells the joint kinds apart.
 */
using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Interfaces;
using FennoVan.Core.Data.Modelling.Joints.Couplings;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Modelling.Joints;

[Serializable]
public abstract class Joint : Item, IRelevantForPlanning
{
    public BfKey CalibrationParameters { get; set; }
    /// <summary>
    /// Each Calibrate flag selects the property of the same name below for calibration.
    /// </summary>
    public bool CalibrateTorsionalElasticityX { get; set; }
    public bool CalibrateTorsionalElasticityY { get; set; }
    public bool CalibrateTorsionalElasticityZ { get; set; }
    public double TorsionalElasticityX { get; set; }
    public double TorsionalElasticityY { get; set; }
    public double TorsionalElasticityZ { get; set; }
    public bool CalibrateZeroOffset { get; set; }
    public double ZeroOffset { get; set; }
    /// <summary>
    /// Nothing here checks that MinLimit is below MaxLimit, or that JointValue lies between them.
    /// </summary>
    public double MinLimit { get; set; }
    public double MaxLimit { get; set; }
    public double MaxVelocity { get; set; }
    public double MaxAcceleration { get; set; }
    public double MaxDeceleration { get; set; }
    public bool IsExternal { get; set; }
    public double JointValue { get; set; }
    public bool CalibrateGearRatio { get; set; }
    public double GearRatio { get; set; }
    public double Backlash { get; set; }
    /// <summary>
    /// Starts as an empty list, so callers can add couplings without a null check.
    /// </summary>
    public List<Coupling> Couplings { get; set; } = new();

    public Axis AxisType { get; set; }

    protected Joint()
    {
    }
}

[Serializable]
public class LinearJoint : Joint
{
}

[Serializable]
public class RotationalJoint : Joint
{
}
