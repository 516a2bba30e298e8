/*
 * Holds a part feature's name, nominal and actual geometry and its probe measurements, and
 * converts them between unit profiles. Set fills a feature from another one and is shared by the
 * copy constructor and Convert. Convert works on a new copy, so the original is never scaled, then
 * passes length and angle factors to Scale, which hands them on to the geometry and to each
 * measurement. ToString gives a one-line summary, and Dump writes an indented, multi-line one
 * through the given logger.
 */
namespace GARSALIA.GDT
{
    using System.Collections.Generic;
    using System.Linq;
    using GARSALIA.Core;
    using GARSALIA.Geometry;

    /// <summary>
    /// Part feature, holding nominal and actual geometry and the probe points taken on it.
    /// </summary>
    [System.Serializable]
    public class GDTFeature
    {
        public string Name { get; set; }
        
        public GeometryBase Nominal { get; set; }
        
        public GeometryBase Actual { get; set; }

        public List<GDTMeasurement> Measurements { get; set; }

        /// <summary>
        /// Every property stays null here, including Measurements, so callers must allow for a null
        /// list.
        /// </summary>
        public GDTFeature()
        {                        
        }

        public GDTFeature(GDTFeature source)
        {
            Set(source);
        }

        /// <summary>
        /// A null source sets Name, both geometries and Measurements to null.
        /// </summary>
        public void Set(GDTFeature source)
        {
            Name = source?.Name;
            // Geometry is copied with MakeCopy so scaling the copy leaves the source untouched.
            Nominal = source?.Nominal?.MakeCopy();
            Actual = source?.Actual?.MakeCopy();
            Measurements = source?.Measurements?.DeepCopy();
        }

        public override string ToString()
        {
            // A null Measurements list is reported as a count of 0.
            return GetType().Name + $", Name: {Name ?? "null"}, NominalType: {Nominal?.GetType().Name ?? "null"}, " +
                $"ActualType: {Actual?.GetType().Name ?? "null"}, # Meas: {Measurements?.Count ?? 0}";
        }

        /// <summary>
        /// Copies with no reuse manager, since a feature holds no datums.
        /// </summary>
        public GDTFeature Convert(UnitsProfile from, UnitsProfile to)
        {
            // The copy is made first, so even a call with equal profiles returns a new object, not
            // this one.
            var x = this.CreateInstance<GDTFeature>();
            x.Set(this);

            // Equal profiles skip the factor lookup and return the copy unscaled.
            if (from == to)
            {
                return x;
            }

            var sLength = UnitOfLength.GetConversionFactor(from.LengthUnits, to.LengthUnits);
            var sAngle = UnitOfAngle.GetConversionFactor(from.AngleUnits, to.AngleUnits);

            x.Scale(sLength, sAngle);
            return x;
        }

        public void Scale(double sLength, double sAngle)
        {
            // Geometry takes both factors; measurements use only the length factor.
            Nominal?.Scale(sLength, sAngle);
            Actual?.Scale(sLength, sAngle);

            // A null list is skipped.
            if (Measurements != null)
            {
                foreach(var meas in Measurements)
                {
                    meas.Scale(sLength, sAngle);
                }
            }
        }

        public void Dump(string indent, LogMethod logger)
        {
            logger($"{indent}{GetType().Name}");
            // Each nesting level adds three spaces, and measurements get six more beneath their
            // numbered header.
            indent += "   ";
            logger($"{indent}Name: " + (Name ?? "null") + $", Nominal: {Nominal?.GetType().Name ?? "null"}, {Nominal?.ToString() ?? "null"}" + 
                $", Actual: {Actual?.GetType().Name ?? "null"}, {Actual?.ToString() ?? "null"}");

            // A null list and an empty list both print no Measurements section.
            if (Measurements?.Any() == true)
            {
                logger($"{indent}Measurements:");
                for (var id = 0; id < Measurements.Count; ++id)
                {
                    logger($"{indent}   Measurement {id}:");
                    Measurements[id].Dump(indent + "      ", logger);
                }
            }            
        }
    }
}
