/*
 * Models a named, tagged measurement criterion. It provides virtual hooks for delta computation,
 * data copying, scaling and equality, which subclasses fill in, plus three static tables that
 * decide per Type what may be done with a nominal. Set copies only Name and Tag. Equals forwards
 * to the virtual IsEqual, and each override shown first type-checks the other object, then calls
 * the base comparison, then adds its own fields. Subclasses chain Scale and SetDataOnly to the
 * versions here, which do nothing, so the chain ends without effect.
 */
using GARSALIA.Core;
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class Criteria
    {
        /// <summary>
        /// Free display name, compared with ordinary string equality in IsEqual, so a null Name
        /// only equals another null Name.
        /// </summary>
        public string Name;
        /// <summary>
        /// Kind of measurement held here. It drives the static rule tables below, CriteriaSet
        /// lookups and CriteriaDouble.OverrideNominal, which ignores overrides whose tag differs.
        /// </summary>
        public Type Tag;

        #region constructor

        public Criteria()
        {
        }

        /// <summary>
        /// Copies only Name and Tag; subclasses copy their own data in their own constructors. A
        /// null source throws NullReferenceException inside Set.
        /// </summary>
        public Criteria(Criteria source)
        {
            Set(source);
        }

        #endregion constructor

        /// <summary>
        /// Default for criteria without numeric data: nothing is computed and false is returned.
        /// This is the same result subclasses give when nominal or actual is missing.
        /// </summary>
        public virtual bool ComputeDelta()
        {
            return false;
        }

        /// <summary>
        /// No-op at this level. Overrides call it first, then copy their own value fields from a
        /// source of the matching type, leaving Name and Tag untouched.
        /// </summary>
        public virtual void SetDataOnly(Criteria source)
        {
        }

        /// <summary>
        /// The base answer is false; a subclass has to override this to report anything else.
        /// </summary>
        public virtual bool EvaluateTolerance()
        {
            return false;
        }

        /// <summary>
        /// Copies identity fields only. CriteriaDouble declares its own Set(CriteriaDouble)
        /// overload, which calls this one and then copies values. Since that is an overload rather
        /// than an override, a call through a Criteria reference copies just Name and Tag.
        /// </summary>
        public void Set(Criteria source)
        {
            Name = source.Name;
            Tag = source.Tag;
        }

        /// <summary>
        /// End of the Scale chain; overrides call base.Scale first and then multiply their own
        /// values by s.
        /// </summary>
        public virtual void Scale(double s)
        {
        }

        /// <summary>
        /// Compares identity only: the same Name string and the same Tag. Overrides check this
        /// before their own fields, so criteria with equal values but different tags compare
        /// unequal.
        /// </summary>
        protected virtual bool IsEqual(Criteria obj)
        {
            return (obj.Name == Name) && (obj.Tag == Tag);
        }

        /// <summary>
        /// Null, or anything that is not a Criteria, is unequal. Otherwise the virtual IsEqual of
        /// this instance decides, so the comparison follows the runtime type of the left-hand
        /// object.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Criteria criteria))
            {
                return false;
            }
            return IsEqual(criteria);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Decides whether a nominal override may be applied to this type. Form, GDT, Repeated,
        /// MaxFitError, Max, Min and Rms answer false, while dimensional and origin types answer
        /// true. Example: Radius gives true, Max gives false, and Cloud, which is in neither list,
        /// reaches the final false.
        /// </summary>
        public static bool CanOverrideNominal(Type critType)
        {
            switch (critType)
            {
                case Type.None:
                case Type.Circularity:
                case Type.Cylindricity:
                case Type.Flatness:
                case Type.Straightness:
                case Type.GDTFlatness:
                case Type.GDTCircularity:
                case Type.GDTCylindricity:
                case Type.GDTStraightness:
                case Type.GDTLineProfile:
                case Type.GDTSurfaceProfile:
                case Type.GDTPerpendicularity:
                case Type.GDTParallelism:
                case Type.GDTAngularity:
                case Type.GDTTruePosition:
                case Type.GDTCircularRunout:
                case Type.GDTTotalRunout:
                case Type.GDTConcentricity:
                case Type.GDTDiameter:
                case Type.GDTRadius:
                case Type.GDTWidth:
                case Type.GDTCompositeTruePosition:
                case Type.GDTCompositeSurfaceProfile:
                case Type.GDTCompositeLineProfile:
                case Type.Repeated:
                case Type.MaxFitError:
                case Type.Max:
                case Type.Min:
                case Type.Rms:
                    return false;
                case Type.AngleBetween:
                case Type.Radius:
                case Type.Diameter:
                case Type.IncludedAngle:
                case Type.IncludedHalfAngle:
                case Type.MajorAxis:
                case Type.MinorAxis:
                case Type.Length:
                case Type.Width:
                case Type.MinorRadius:
                case Type.OriginX:
                case Type.OriginY:
                case Type.OriginZ:
                case Type.OriginMag:
                case Type.FocalLength:
                case Type.LengthX:
                case Type.LengthY:
                case Type.LengthZ:
                case Type.LengthXY:
                case Type.LengthXZ:
                case Type.LengthYZ:
                case Type.DiameterMin:
                case Type.DiameterMax:
                case Type.PatternAngles:
                case Type.PatternRadii:
                case Type.DistanceToAxis:
                case Type.SurfaceDeviation:
                case Type.RxFromY:
                case Type.RyFromZ:
                case Type.RzFromX:
                case Type.OriginR:
                case Type.OriginTheta:
                    return true;
            }
            // Reached by the members after OriginTheta and by any integer cast to Type that names
            // no member.
            return false;
        }

        /// <summary>
        /// Decides whether a low tolerance may be set for this type. It matches CanOverrideNominal
        /// except that MaxFitError, Max and Min move to true, so Max accepts a low tolerance
        /// although its nominal cannot be overridden.
        /// </summary>
        public static bool AllowLowTolerance(Type critType)
        {
            switch (critType)
            {
                case Type.None:
                case Type.Circularity:
                case Type.Cylindricity:
                case Type.Flatness:
                case Type.Straightness:
                case Type.GDTFlatness:
                case Type.GDTCircularity:
                case Type.GDTCylindricity:
                case Type.GDTStraightness:
                case Type.GDTLineProfile:
                case Type.GDTSurfaceProfile:
                case Type.GDTPerpendicularity:
                case Type.GDTParallelism:
                case Type.GDTAngularity:
                case Type.GDTTruePosition:
                case Type.GDTCircularRunout:
                case Type.GDTTotalRunout:
                case Type.GDTConcentricity:
                case Type.GDTDiameter:
                case Type.GDTRadius:
                case Type.GDTWidth:
                case Type.GDTCompositeTruePosition:
                case Type.GDTCompositeSurfaceProfile:
                case Type.GDTCompositeLineProfile:
                case Type.Repeated:
                case Type.Rms:
                    return false;
                case Type.AngleBetween:
                case Type.Radius:
                case Type.Diameter:
                case Type.IncludedAngle:
                case Type.IncludedHalfAngle:
                case Type.MajorAxis:
                case Type.MinorAxis:
                case Type.Length:
                case Type.Width:
                case Type.MinorRadius:
                case Type.OriginX:
                case Type.OriginY:
                case Type.OriginZ:
                case Type.OriginMag:
                case Type.FocalLength:
                case Type.LengthX:
                case Type.LengthY:
                case Type.LengthZ:
                case Type.LengthXY:
                case Type.LengthXZ:
                case Type.LengthYZ:
                case Type.DiameterMin:
                case Type.DiameterMax:
                case Type.PatternAngles:
                case Type.PatternRadii:
                case Type.MaxFitError:
                case Type.Max:
                case Type.Min:
                case Type.DistanceToAxis:
                case Type.SurfaceDeviation:
                case Type.RxFromY:
                case Type.RyFromZ:
                case Type.RzFromX:
                case Type.OriginR:
                case Type.OriginTheta:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether a negative nominal is acceptable. Only OriginX, OriginY, OriginZ, Max,
        /// Min, SurfaceDeviation, RxFromY, RyFromZ, RzFromX and OriginTheta answer true. Example:
        /// OriginX gives true, while OriginR and OriginMag give false.
        /// </summary>
        public static bool CanNominalBeNegative(Type critType)
        {
            switch (critType)
            {
                case Type.None:
                case Type.AngleBetween:
                case Type.Radius:
                case Type.Diameter:
                case Type.Circularity:
                case Type.IncludedAngle:
                case Type.IncludedHalfAngle:
                case Type.Cylindricity:
                case Type.MajorAxis:
                case Type.MinorAxis:
                case Type.Length:
                case Type.Flatness:
                case Type.Width:
                case Type.Straightness:
                case Type.MinorRadius:
                case Type.OriginMag:
                case Type.FocalLength:
                case Type.LengthX:
                case Type.LengthY:
                case Type.LengthZ:
                case Type.LengthXY:
                case Type.LengthXZ:
                case Type.LengthYZ:
                case Type.GDTFlatness:
                case Type.GDTCircularity:
                case Type.GDTCylindricity:
                case Type.GDTStraightness:
                case Type.GDTLineProfile:
                case Type.GDTSurfaceProfile:
                case Type.GDTPerpendicularity:
                case Type.GDTParallelism:
                case Type.GDTAngularity:
                case Type.GDTTruePosition:
                case Type.GDTCircularRunout:
                case Type.GDTTotalRunout:
                case Type.GDTConcentricity:
                case Type.GDTDiameter:
                case Type.GDTRadius:
                case Type.GDTWidth:
                case Type.GDTCompositeTruePosition:
                case Type.GDTCompositeSurfaceProfile:
                case Type.GDTCompositeLineProfile:
                case Type.Repeated:
                case Type.DiameterMin:
                case Type.DiameterMax:
                case Type.PatternAngles:
                case Type.PatternRadii:
                case Type.MaxFitError:
                case Type.Rms:
                case Type.DistanceToAxis:
                case Type.OriginR:
                    return false;
                    case Type.OriginX:
                    case Type.OriginY:
                    case Type.OriginZ:
                    case Type.Max:
                    case Type.Min:
                case Type.SurfaceDeviation:
                case Type.RxFromY:
                case Type.RyFromZ:
                case Type.RzFromX:
                case Type.OriginTheta:
                    return true; 
            }
            // Unlisted members, from CircularityLocAll onward, are treated as not allowing a
            // negative nominal.
            return false;
        }

        /// <summary>
        /// Nested, so it is referenced elsewhere as Criteria.Type. Members take implicit positional
        /// integer values, so inserting or reordering one shifts the value of every later member,
        /// which matters for any stored or serialized tags.
        /// </summary>
        public enum Type
        {
            None,
            AngleBetween,
            Radius,
            Diameter,
            Circularity,
            IncludedAngle,
            IncludedHalfAngle,
            Cylindricity,
            MajorAxis,
            MinorAxis,
            Length,
            Flatness,
            Width,
            Straightness,
            MinorRadius,
            OriginX,
            OriginY,
            OriginZ,
            OriginMag,
            FocalLength,
            LengthX,
            LengthY,
            LengthZ,
            LengthXY,
            LengthXZ,
            LengthYZ,
            GDTFlatness,
            GDTCircularity,
            GDTCylindricity,
            GDTStraightness,
            GDTLineProfile,
            GDTSurfaceProfile,
            GDTPerpendicularity,
            GDTParallelism,
            GDTAngularity,
            GDTTruePosition,
            GDTCircularRunout,
            GDTTotalRunout,
            GDTConcentricity,
            GDTDiameter,
            GDTRadius,
            GDTWidth,
            GDTCompositeTruePosition,
            GDTCompositeSurfaceProfile,
            GDTCompositeLineProfile,
            Repeated,
            DiameterMin,
            DiameterMax,
            PatternAngles,
            PatternRadii,
            MaxFitError,
            Max,
            Min,
            Rms,
            DistanceToAxis,
            SurfaceDeviation,
            RxFromY,
            RyFromZ,
            RzFromX,
            OriginR,
            OriginTheta,
            /// <summary>
            /// These trailing members appear in none of the three static rule tables, so every
            /// table answers false for them.
            /// </summary>
            CircularityLocAll, Cloud, Concentricity, ConstructionErrorVectors, CylV2, GeneralVectorGroup, IdealPositionVectors, PlusMinus, Position, RmmCyl, RotationalSymmetry, SquareError, Tolerance
        }
    }
}
