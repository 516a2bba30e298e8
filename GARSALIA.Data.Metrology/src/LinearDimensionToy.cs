/*
 * Line toy that shows its dimensions from construction and reports a single length characteristic
 * between the two ends of its line geometry.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable()]
    public class LinearDimensionToy : LineToy
    {
        public override string DescriptiveName
        {
            get { return Strings.Linear_Dimension; }
        }

        public LinearDimensionToy() : base()
        {
            ShowDimensions = true;
        }

        protected override List<DimensionableCharacteristic> GetDimensionsInner()
        {
            GARSALIA.Geometry.Line ln = LineGeom;
            // With no line geometry, null is returned rather than an empty list.
            if (ln == null)
                return null;
            List<DimensionableCharacteristic> dimChars = new List<DimensionableCharacteristic>();  

            // Both ends are taken in the line's own frame, at the origin and at Length along local
            // Z, then mapped by Frame; a line of length 10 gives local points (0,0,0) and
            // (0,0,10).
            DimensionableCharacteristicLength length = new DimensionableCharacteristicLength()
            {
                ID = DimensionableCharacteristicID.Length,
                ptA = ln.Frame * new NVector(0.0, 0.0, 0.0),
                ptB = ln.Frame * new NVector(0.0, 0.0, ln.Length),
            };
            dimChars.Add(length);

            return dimChars;
        }
    }
}
