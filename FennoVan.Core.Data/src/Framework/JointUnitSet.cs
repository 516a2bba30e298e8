/*
 * Defines two small serializable containers for joint unit values: a set that is a list of
 * IUnitValue entries, and a target that groups three such sets as internal, external and all.
 */
using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Modelling.Joints;
using LanreFen.FennoVan.Core.Interfaces;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Framework;

[Serializable]
public class JointUnitSet : List<IUnitValue>, IJointUnitSet
{
}

[Serializable]
public class JointUnitTarget : IJointUnitTarget
{
    /// <summary>
    /// Stores the three sets as passed, with no null check and no check that the internal and
    /// external sets relate to the all set.
    /// </summary>
    public JointUnitTarget(IJointUnitSet internalValue, IJointUnitSet externalValue, IJointUnitSet values)
    {
        Internal = internalValue;
        External = externalValue;
        All = values;
    }

    public IJointUnitSet Internal { get; }
    public IJointUnitSet External { get; }
    public IJointUnitSet All { get; }
}
