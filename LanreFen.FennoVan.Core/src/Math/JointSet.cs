using System;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Math
{
    /// <summary>
    /// The joint values of a machine, one entry per axis (radians or mm, internal units).
    /// </summary>
    [Serializable]
    public class JointSet : List<double>
    {
        public JointSet() { }

        /// <summary>Creates count joints, all zero.</summary>
        public JointSet(int count) : base(new double[count]) { }

        public JointSet(double[] values) : base(values) { }

        public JointSet(IEnumerable<double> values) : base(values) { }

        /// <summary>Joins two sets: the first set's joints, then the second's.</summary>
        public JointSet(JointSet first, JointSet second) : base(first)
        {
            AddRange(second);
        }

        /// <summary>Pads with zeros or cuts to count joints; returns this set.</summary>
        public JointSet Resize(int count)
        {
            if (count < Count) RemoveRange(count, Count - count);
            while (Count < count) Add(0d);
            return this;
        }

        public JointSet Clone() => new JointSet(this);

        public override string ToString() => string.Join(", ", this);
    }
}
