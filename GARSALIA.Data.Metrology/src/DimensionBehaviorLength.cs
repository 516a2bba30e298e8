/*
 * Turns the inputs of a construction into a linear dimension: a nominal and an actual line whose
 * length is measured and toleranced. BuildIt calls BuildNominalAndActualDimension, which in
 * thickness mode first tries a pair of point features that carry nominal normals and otherwise
 * falls back to the base build. MakeDimension chooses between a plane-to-plane line and the case
 * selection in MakeLineLikeABehavior. The didThickness flag is shared between these paths and
 * decides whether a thickness request succeeded. GetCriteriaSetInFrame and
 * GenerateDefaultToleranceSet use the same seven length criterion types, and
 * DimensionBehaviorLengthSettings holds the ThicknessDimension switch.
 */
using GARSALIA.Core;
using GARSALIA.CADAlignment;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Tolerance = System.Double;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class DimensionBehaviorLength : DimensionBehavior
    {
        /// <summary>
        /// Set true only by a successful thickness build or by the point-to-planar branch of
        /// MakeLineLikeABehavior, and reset at the start of each thickness-mode build; being
        /// NonSerialized, it is never restored from a stream.
        /// </summary>
        [NonSerialized]
        bool didThickness;

        public override string DescriptiveName { get { return Strings.Linear_Dimension; } }


        /// <summary>
        /// Null both when Settings is missing and when it holds some other settings type, since it
        /// uses "as"; every ThicknessDimension check treats null as thickness mode off.
        /// </summary>
        public DimensionBehaviorLengthSettings TypedSettings { get { return Settings as DimensionBehaviorLengthSettings; } }

        public DimensionBehaviorLength()
            : base()
        {
            // Replaces whatever settings the base constructor left, so TypedSettings is non-null
            // on a freshly constructed behavior.
            Settings = new DimensionBehaviorLengthSettings();
        }

        public override MetrologyBuildingToy MakeToy()
        {
            return new LinearDimensionToy();
        }

        /// <summary>
        /// Returns false only when no dimension toy was built; otherwise the actual physical toy is
        /// fetched or created, and if both it and the built toy are linear dimensions, the built
        /// line geometry and a name suffixed with the actual label are assigned to it.
        /// </summary>
        public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
        {
            var nomDimToy = BuildNominalAndActualDimension(data, construction);
            if (nomDimToy == null)
                return false;

            LinearDimensionToy nomLine = nomDimToy as LinearDimensionToy;

            var actToy = construction.GetActualPhysicalToyOrAdd();

            LinearDimensionToy actLengthDimensionToy = actToy as LinearDimensionToy;
            if (actLengthDimensionToy != null && nomLine != null)
            {
                actLengthDimensionToy.LineGeom = nomLine.LineGeom;
                actLengthDimensionToy.Name = construction.Name + " " + Strings.Actual;
            }

            return true;
        }

        /// <summary>
        /// Returns null when the behavior has no parent construction; otherwise it always returns
        /// seven criteria in fixed order: overall length, X, Y, Z, XY, XZ and YZ.
        /// </summary>
        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfRef )
        {
            if (parentConstruction == null)
                return null;

            // Each line's free vector is multiplied by this transform, so the component criteria
            // are expressed in the given frame, while the overall length below is read straight
            // from the line geometry and does not depend on the frame.
            NTransform invRef = !frameOfRef;

            var actLineToy = parentConstruction.GetActualPhysicalToy() as LineToy;
            var nomLineToy = parentConstruction.GetNominalOrComputedNominal() as LineToy;

            CriteriaSet c = new CriteriaSet();

            NVector actVectRefed = null;
            // An invalid or missing actual leaves actVectRefed null, so every actual value in the
            // component criteria stays null rather than zero.
            if (actLineToy != null && actLineToy.Valid)
            {
                var actGeomRef = invRef * actLineToy.LineGeom.GetFreeVector();
                actVectRefed = actGeomRef;
            }
           
            NVector nomVectRefed = null;
            if (nomLineToy != null && nomLineToy.Valid)
            {
                var nomGeomRef = invRef * nomLineToy.LineGeom.GetFreeVector();
                nomVectRefed = nomGeomRef;
            }

            CriteriaLength lenCrit = new CriteriaLength() { Name = Strings.Length, Tag=Criteria.Type.Length, Actual = actLineToy?.Valid == true ? actLineToy?.LineGeom.Length : null, Nominal =nomLineToy?.Valid == true ? nomLineToy?.LineGeom.Length : null };
            // Components are taken as absolute values, so a transformed vector of (-4, 3, 0) gives
            // an X length of 4 and a Y length of 3, whatever the line's direction.
            CriteriaLength lenCritX = new CriteriaLength() { Name = Strings.X_Length, Tag = Criteria.Type.LengthX, Actual = actVectRefed == null ? null : (double?)actVectRefed.x.Abs(), Nominal = nomVectRefed == null ? null : (double?)nomVectRefed.x.Abs() };
            CriteriaLength lenCritY = new CriteriaLength() { Name = Strings.Y_Length, Tag = Criteria.Type.LengthY, Actual = actVectRefed == null ? null : (double?)actVectRefed.y.Abs(), Nominal = nomVectRefed == null ? null : (double?)nomVectRefed.y.Abs() };
            CriteriaLength lenCritZ = new CriteriaLength() { Name = Strings.Z_Length, Tag = Criteria.Type.LengthZ, Actual = actVectRefed == null ? null : (double?)actVectRefed.z.Abs(), Nominal = nomVectRefed == null ? null : (double?)nomVectRefed.z.Abs() };
            CriteriaLength lenCritXY = new CriteriaLength() { Name = Strings.XY_Length, Tag = Criteria.Type.LengthXY, Actual = actVectRefed?.LengthXY(), Nominal = nomVectRefed?.LengthXY() };
            CriteriaLength lenCritXZ = new CriteriaLength() { Name = Strings.XZ_Length, Tag = Criteria.Type.LengthXZ, Actual = actVectRefed?.LengthXZ(), Nominal = nomVectRefed?.LengthXZ() };
            CriteriaLength lenCritYZ = new CriteriaLength() { Name = Strings.YZ_Length, Tag = Criteria.Type.LengthYZ, Actual = actVectRefed?.LengthYZ(), Nominal = nomVectRefed?.LengthYZ() };

            c.Items.Add(lenCrit);
            c.Items.Add(lenCritX);
            c.Items.Add(lenCritY);
            c.Items.Add(lenCritZ);
            c.Items.Add(lenCritXY);
            c.Items.Add(lenCritXZ);
            c.Items.Add(lenCritYZ);

            // Deltas are computed only after both actual and nominal have been filled in on every
            // criterion.
            foreach (var item in c.Items)
            {
                item.ComputeDelta();
            }

            return c;
        }


        /// <summary>
        /// Used only to log that thickness mode was entered.
        /// </summary>
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DimensionBehaviorLength");

        /// <summary>
        /// Any length tolerance of zero or below yields no set; otherwise the same value is applied
        /// to all seven criterion types that GetCriteriaSetInFrame produces.
        /// </summary>
        public override ToleranceSet GenerateDefaultToleranceSet(Tolerance lengthTolerance, Tolerance angleTolerance, Tolerance featureFitTolerance) 
        {
            if (lengthTolerance <= 0)
                return null;

            // Generate set 
            ToleranceSet ts = new ToleranceSet();
            ts.SetOrAdd(new ToleranceItem( Criteria.Type.Length, lengthTolerance));
            ts.SetOrAdd(new ToleranceItem( Criteria.Type.LengthX, lengthTolerance));
            ts.SetOrAdd(new ToleranceItem( Criteria.Type.LengthY, lengthTolerance));
            ts.SetOrAdd(new ToleranceItem( Criteria.Type.LengthZ, lengthTolerance));
            ts.SetOrAdd(new ToleranceItem( Criteria.Type.LengthXY, lengthTolerance));
            ts.SetOrAdd(new ToleranceItem( Criteria.Type.LengthXZ, lengthTolerance));
            ts.SetOrAdd(new ToleranceItem( Criteria.Type.LengthYZ, lengthTolerance));

            return ts;
        }


        /// <summary>
        /// A dimension between two Point features with normals in their nominals...
        /// ... will measure the "thickness" of the part.
        /// 
        /// In this function we build a special dimension (a LengthDimensionToy)
        /// which contains two points each with normal vectors.
        /// 
        /// Then, later on, during analysis we find the relationship between
        /// the actual of this dim. toy, and the actual feature, in order to
        /// determine the values to assign to the actual.
        /// 
        /// </summary>
        protected override Toy BuildNominalAndActualDimension(InputBucket data, Construction construction)
        {
            if (TypedSettings?.ThicknessDimension == true)
            {
                // Cleared before each attempt so an earlier success cannot make this build look
                // like a thickness build.
                didThickness = false;
                // FIND TWO FEATURES, POINT-WITH-NORMAL
                var feats = data.GetSpecificChildToysAndDrillContainers<GeometryConstruction>().Where( f => f.Behavior is PointBehavior ).ToList();

                // Exactly two point features are required; any other count skips straight to the
                // base build.
                if (feats.Count == 2)
                {
                    // A true result with a null toy means the computed nominal was set but no
                    // actual could be made, and BuildIt then reports failure.
                    if (BuildNominalAndActualThicknessDimension(construction, feats[0], feats[1], out Toy actDim))
                    { 
                        didThickness = true; 
                        return actDim;
                    }
                }
            }

            
            var result = base.BuildNominalAndActualDimension(data, construction);
            // Unless something during the base build set didThickness, such as the point-to-planar
            // branch of MakeLineLikeABehavior, a requested thickness is reported as impossible and
            // the base result is discarded.
            if ((TypedSettings?.ThicknessDimension == true) && !didThickness)
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Thickness_measurement_not_possible_with_the_given_data);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Returns false only when a nominal point or its normal is missing; once the nominal is
        /// set it returns true even when no actual line can be built.
        /// </summary>
        bool BuildNominalAndActualThicknessDimension(Construction dimensionConstruction, GeometryConstruction feat1, GeometryConstruction feat2, out Toy actDimToy )
        {
            actDimToy = null;

            var nom1 = feat1.GetNominalOrComputedNominal() as PointToy;
            var nom2 = feat2.GetNominalOrComputedNominal() as PointToy;

            var nv1 = nom1?.Normal;
            var nv2 = nom2?.Normal;

            if (nv1 == null || nv2 == null)
            {
                return false;
            }

            var np1 = nom1?.Point;
            var np2 = nom2?.Point;

            if (np1 == null || np2 == null)
            {
                return false;
            }

            logger.Info("Length Dimension --- THICKNESS mode activated - to point features with normal vectors in their nominals!");

            // Nominal =======================================================

            Line line = new Line();

            // The nominal end point lies on the line through the first nominal point along its
            // normal, at the distance DistanceAlongAxisToPoint gives for the second point, so the
            // line follows the first feature's normal rather than joining the two points.
            var p1prime = np1 + nv1*(np2.DistanceAlongAxisToPoint(np1, nv1));

            line.Set(np1, p1prime);

            var nomDim = new LinearDimensionToy { LineGeom = line, Name = dimensionConstruction.Name + " " + Strings.Computed_Nominal };

            // Make the nominal..
            dimensionConstruction.SetComputedNominal(nomDim, true);

            // Actual =========================================================

            PointToy actPoint1 = feat1.GetActual() as PointToy;
            PointToy actPoint2 = feat2.GetActual() as PointToy;

            // A missing actual toy does not stop here, because a null Valid does not equal false;
            // it is caught by the null point check below.
            if (actPoint1?.Valid == false || actPoint2?.Valid == false)
                return true;

            NVector ap1 = actPoint1?.Point;
            NVector ap2 = actPoint2?.Point;

            if (ap1 == null || ap2 == null)
                return true;

            Line actLine = new Line();

            // Each actual point is moved along the reverse of its own nominal normal by its target
            // offset before the line is built.
            var ap1ref = ap1 + ((NVector)nv1).GetReverse() * actPoint1.GetTargetOffset();
            var ap2ref = ap2 + ((NVector)nv2).GetReverse() * actPoint2.GetTargetOffset();

            // The far end is projected from the unshifted first actual point along the first
            // normal, using the distance to the shifted second point.
            var ap1prime = ap1+ nv1 * (ap2ref.DistanceAlongAxisToPoint(ap1, nv1));

            actLine.Set(ap1ref, ap1prime);

            actDimToy = new LinearDimensionToy { LineGeom = actLine };

            return true;
        }
    
        protected override PhysicalToy MakeDimension(List<Toy> inputToys)
        {
            var planes = inputToys.GetSpecificToys<PlaneToy>();
            // Exactly two planes give a plane-to-plane line; any other plane count goes through
            // MakeLineLikeABehavior.
            if (planes.Count == 2)
            {
                PlaneToy p1 = planes[0];
                PlaneToy p2 = planes[1];

                if (p1 != null && p2 != null)
                {
                    // The line starts at the first plane's origin and runs along its direction for
                    // the value EvaluatePoint returns for the second plane's position.
                    double dist = p1.BoundedPlaneGeom.EvaluatePoint(p2.GetPosition());
                    var dim = new LinearDimensionToy();
                    var st = p1.BoundedPlaneGeom.GetOrigin();
                    dim.LineGeom.Set(st, st + p1.BoundedPlaneGeom.GetDirection() * dist);

                    return dim;
                }
                return null;
            }
            else
                return MakeLineLikeABehavior(inputToys);
        }
    
        /// <summary>
        /// Cases are tried in a fixed order and the first match wins, so two point-reducible inputs
        /// with no planes are fitted as points even if they also count as rays.
        /// </summary>
        private LinearDimensionToy MakeLineLikeABehavior(List<Toy> inputToys)
        {
            ConstructionMethod method = ConstructionMethod.Unknown;

            List<PlaneToy> planes = inputToys.GetSpecificToys<PlaneToy>();
            List<IPlanar> iplanes = inputToys.GetSpecificToys<IPlanar>(); 
            List<LineToy> lines = inputToys.GetSpecificToys<LineToy>();
            List<IPointReducible> points = inputToys.GetSpecificToys<IPointReducible>();
            List<IRay> rays = inputToys.GetSpecificToys<IRay>();
            List<UnknownToy> unknowns = inputToys.GetSpecificToys<UnknownToy>();

            // Only a single unknown input stops the build here.
            if (unknowns != null && unknowns.Count == 1)
                return null; // Unknown...

            // Many possible ways that this can be a line dimension:
            if (points.Count == 2 && planes.Count == 0)
            {
                // 2pt - simple distance measurement
                method = ConstructionMethod.FitToPoints;
            }
            else if (rays.Count == 2) // cone apex and/or point.
            {
                method = ConstructionMethod.MutualPerpendicular;
            }
            else if (lines.Count == 1 && points.Count == 1)
            {
                method = ConstructionMethod.BetweenPointAndLine;
            }
            else if (points.Count == 1)
            {
                // A circle is removed from the planar list so that it is not counted as the planar
                // input for its own distance.
                var circle = points.First() as CircleToy;
                if (circle != null)
                    iplanes.Remove(circle);

                if (iplanes.Count == 1)
                    method = ConstructionMethod.BetweenPointAndIPlanar;
            }

            var lineGeom = new Line();
            string errMsg = "";

            if (method == ConstructionMethod.MutualPerpendicular)
            {
                // Each branch checks its counts again before indexing the lists.
                if (rays.Count != 2)
                    return null;

                if (!LineFactory.MakeLineForDimension(new Line(rays[0].GetRay()), new Line(rays[1].GetRay()), ref lineGeom, ref errMsg))
                    return null;
            }
            else if (method == ConstructionMethod.BetweenPointAndLine)
            {
                if (lines.Count != 1 || points.Count != 1)
                    return null;

                if (!LineFactory.MakeLine(points[0].GetReduciblePoint(), lines[0].LineGeom, out lineGeom, out errMsg))
                    return null;
            }
            else if (method == ConstructionMethod.BetweenPointAndIPlanar)
            {
                if (points.Count != 1 || iplanes.Count != 1)
                    return null;

                var theReduciblePoint = points[0];

                var refedPoint = theReduciblePoint.GetReduciblePoint();
                var plane = iplanes[0].GetPlane();

                if (TypedSettings?.ThicknessDimension == true)
                {
                    // shift thru normal by Target Offset.
                    var targetOffset = (theReduciblePoint as PointToy )?.GetTargetOffset() ?? 0;
                    if (targetOffset != 0)
                    {
                        refedPoint = refedPoint + plane.GetDirection() * targetOffset;
                    }

                    // Set before MakeLine runs, so a later failure there still leaves the build
                    // counted as a thickness build, with a null result.
                    didThickness = true;
                }

                if (!LineFactory.MakeLine(refedPoint, plane, ref lineGeom, ref errMsg))
                    return null;
            }
            else if (method == ConstructionMethod.FitToPoints)
            {
                lineGeom.Set(points[0].GetReduciblePoint(), points[1].GetReduciblePoint());
            }
            else
                return null;

            return new LinearDimensionToy { LineGeom = lineGeom };
        }

        public override void PostDeserialize()
        {
            base.PostDeserialize();

            // Deserialized data with missing or wrongly typed settings gets fresh defaults, so
            // thickness mode is off.
            if (TypedSettings == null)
                Settings = new DimensionBehaviorLengthSettings();
        }
    }

    [Serializable]
    public class DimensionBehaviorLengthSettings : ConstructionBehaviorSettings
    {
        public bool ThicknessDimension;

        public DimensionBehaviorLengthSettings()
            : base()
        {
            // Runs the base defaults and then clears ThicknessDimension.
            SetDefaults(new StreamingContext { });
        }

        public DimensionBehaviorLengthSettings(DimensionBehaviorLengthSettings source)
        {
            Set(source);
        }

        /// <summary>
        /// The source must not be null, because its flag is read directly after the base copy.
        /// </summary>
        public void Set(DimensionBehaviorLengthSettings source)
        {
            base.Set(source);
            ThicknessDimension = source.ThicknessDimension;
        }

        protected void SetDefaults(StreamingContext c = new StreamingContext())
        {
            base.SetDefaults(c);
            ThicknessDimension = false;
        }
    }
}
