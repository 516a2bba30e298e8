/*
 * Wraps a JointSet as a solver's starting joint values, and lets code in the same assembly resize
 * it.
 */
using System;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Modelling.Framework;

[Serializable]
public class InitialCondition
{
    private readonly JointSet _jointSet;
    
    public InitialCondition(JointSet jointSet)
    {
        // Both the field and Values start from the same constructor argument.
        _jointSet = jointSet;
        Values = jointSet;
    }

    public JointSet Values { get; internal set; } 

    internal void Resize(int count)
    {
        // Calls Resize on whatever Values holds at the time of the call, so Values must not be
        // null.
        Values.Resize(count);
    }
}
