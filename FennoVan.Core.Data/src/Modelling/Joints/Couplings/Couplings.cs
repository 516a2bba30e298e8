/*
 * Couplings link a joint to another joint, named by BfKey. JointCoupling adds a calibratable
 * ratio, and LoopCoupling adds no members.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Core.Data.Modelling.Joints.Couplings;

[Serializable]
public abstract class Coupling : Item
{
    public BfKey CoupledJoint { get; set; }

    protected Coupling()
    {
    }
}

[Serializable]
public class JointCoupling : Coupling
{
    public BfKey CalibrationParameters { get; set; }
    public bool CalibrateRatio { get; set; }
    /// <summary>
    /// The ratio is stored as given, with no range or zero check.
    /// </summary>
    public double Ratio { get; set; }
}

[Serializable]
public class LoopCoupling : Coupling
{
}
