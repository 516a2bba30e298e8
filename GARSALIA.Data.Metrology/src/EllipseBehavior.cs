/*
 * Builds the measurement results for an ellipse feature by comparing the parent construction's
 * nominal and actual toys. The results cover center coordinates, cylindrical center, angle between
 * directions, major and minor axis lengths, distance to the nominal axis and max fit error.
 * GenerateDefaultToleranceSet keys tolerances by the same Criteria.Type tags that
 * GetCriteriaSetInFrame assigns, and GetLinearAndAngularErrors reduces the two geometry frames to
 * in-plane offsets and angles. EllipseBehaviorSettings holds the planar and radial sub-settings.
 * After loading, PostDeserialize runs upgrade steps chosen by the stored schema number, in
 * ascending order.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Ellipse behavior that can be built from targets but not clouds, offers Auto or fit-to-points
    /// construction, and may serve as a datum.
    /// </summary>
    [Serializable]
    public class EllipseBehavior : GeometryBehavior, ISingleInputPlanable
    {
        public override string DescriptiveName => Strings.Ellipse;

        /// <summary>
        /// Null whenever Settings holds another type; PostDeserialize relies on this to replace
        /// missing or wrong-typed settings.
        /// </summary>
        public EllipseBehaviorSettings TypedSettings => Settings as EllipseBehaviorSettings;

        #region SERIALIZABLE

        [NonSerialized]
        private const int FileSchema = 2;

        /// <summary>
        /// PostDeserialize compares this against FileSchema (2) to pick upgrade steps, then
        /// overwrites it with FileSchema.
        /// </summary>
        [OptionalField(VersionAdded = 1)]
        private int _schema = FileSchema;

        #endregion SERIALIZABLE

        #region CONSTRUCTORS

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("EllipseBehavior");

        #region CUSTOM AUTO TOLERANCE STUFF...

        /// <summary>
        /// Legacy method values; they are read only by the schema-0 conversion in PostDeserialize.
        /// </summary>
        private enum EllipseConstructionMethod
        {
            Unknown = 0,
            FitToPoints = 1,
        }

        private EllipseConstructionMethod desiredConstructionMethod = EllipseConstructionMethod.FitToPoints;

        private EllipseConstructionMethod lastConstructionMethod = EllipseConstructionMethod.FitToPoints;

        #endregion CUSTOM AUTO TOLERANCE STUFF...

        /// <summary>
        /// New instances start in the same state that PostDeserialize forces for schema below 2:
        /// ellipse settings and fit-to-points.
        /// </summary>
        public EllipseBehavior()
        {
            Settings = new EllipseBehaviorSettings();
            DesiredConstructionMethod = ConstructionMethod.FitToPoints;
        }

        #endregion CONSTRUCTORS

        /// <summary>
        /// GetCriteriaSetInFrame reads axis lengths only from EllipseToy instances.
        /// </summary>
        public override MetrologyBuildingToy MakeToy() => new EllipseToy();

        /// <summary>
        /// One static set shared by every instance and returned by SelectableConstructionMethods.
        /// </summary>
        [NonSerialized]
        private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods = new HashSet<ConstructionMethod> { ConstructionMethod.Auto, ConstructionMethod.FitToPoints };

        public override bool CanUseTargets => true;

        public override bool CanUseClouds => false;

        public override HashSet<ConstructionMethod> SelectableConstructionMethods => AvailableConstructionMethods;

        /// <summary>
        /// Returns null without a parent construction; otherwise appends ten ellipse criteria and a
        /// max-fit-error item.
        /// </summary>
        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            if (parentConstruction == null)
            {
                logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
                return null;
            }

            // The base returns a set only when GDT results exist, so those items come first;
            // otherwise the list starts empty.
            CriteriaSet set = base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet() { };

            var nomThing = parentConstruction.GetNominal();
            var actThing = parentConstruction.GetActualPhysicalToy();

            //
            // Origin X/Y/Z/R
            //
            var centerCriteria = new CriteriaCoordinate();
            // Nominal and actual are filled independently, so a missing or invalid side leaves
            // only that half of the criterion empty.
            if (nomThing != null && nomThing.Valid)
            {
                centerCriteria.Nominal = nomThing.GetNVector();
            }

            if (actThing != null && actThing.Valid)
            {
                centerCriteria.Actual = actThing.GetNVector();
            }
            centerCriteria.ComputeDelta();

            // Splits the center into components in frameOfReference; the magnitude component is
            // reported as the distance.
            centerCriteria.GetComponentCriteriaInFrame(frameOfReference, out var originX, out var originY, out var originZ, out var originMag);

            originX.Name = Strings.Center + " " + Strings.X;
            originX.Tag = Criteria.Type.OriginX;
            originY.Name = Strings.Center + " " + Strings.Y;
            originY.Tag = Criteria.Type.OriginY;
            originZ.Name = Strings.Center + " " + Strings.Z;
            originZ.Tag = Criteria.Type.OriginZ;
            originMag.Name = Strings.Distance;
            originMag.Tag = Criteria.Type.OriginMag;

            // Only radius and angle are kept from the cylindrical split; the other two outputs are
            // discarded.
            centerCriteria.GetComponentCriteriaCylindricInFrame(frameOfReference, out var originR, out var originTheta, out _, out _);

            originTheta.UnwrapAngles(false);

            originR.Name = Strings.Center + " " + Strings.r;
            originR.Tag = Criteria.Type.OriginR;
            originTheta.Name = Strings.Center + " " + Strings.theta;
            originTheta.Tag = Criteria.Type.OriginTheta;

            //
            // Angle between
            //
            NUnitVector nominalAxis = null;
            // Nominal is fixed at 0, so any measured angle between the two directions counts fully
            // as deviation.
            var angleBetweenCriteria = new CriteriaAngle() { Name = Strings.Angle_Between, Tag = Criteria.Type.AngleBetween, Nominal = 0 };

            // Needs both toys to expose a direction and be valid; otherwise nominalAxis stays
            // null, which also leaves distance to axis empty.
            if (nomThing is IDirection nominalWithDirection)
            {
                if (actThing is IDirection actWithDirection && nomThing.Valid && actThing.Valid)
                {
                    nominalAxis = nominalWithDirection.GetDirection();
                    var actualAxis = actWithDirection.GetDirection();

                    angleBetweenCriteria.Actual = nominalAxis.AngleBetweenIgnoreSign(actualAxis);
                    angleBetweenCriteria.ComputeDelta();
                }
            }

            //
            // Major/Minor Axis
            //
            var majorAxisCriteria = new CriteriaLength { Name = Strings.Major_Axis, Tag = Criteria.Type.MajorAxis };

            var minorAxisCriteria = new CriteriaLength { Name = Strings.Minor_Axis, Tag = Criteria.Type.MinorAxis };

            // Toys that are not EllipseToy leave both axis criteria without values.
            var nominalEllGeom = (nomThing as EllipseToy)?.EllipseGeom;
            var actualEllGeom = (actThing as EllipseToy)?.EllipseGeom;

            if (nominalEllGeom != null && nomThing.Valid)
            {
                majorAxisCriteria.Nominal = nominalEllGeom.MajorAxis;
                minorAxisCriteria.Nominal = nominalEllGeom.MinorAxis;
            }

            if (actualEllGeom != null && actThing.Valid)
            {
                majorAxisCriteria.Actual = actualEllGeom.MajorAxis;
                minorAxisCriteria.Actual = actualEllGeom.MinorAxis;
            }

            majorAxisCriteria.ComputeDelta();
            minorAxisCriteria.ComputeDelta();

            //
            // Distance to axis
            //
            var distanceToAxisCriteria = new CriteriaLength { Name = Strings.Distance_To_Axis, Tag = Criteria.Type.DistanceToAxis };

            // Needs both centers and the nominal axis; the result is compared against a nominal of
            // 0.
            if (centerCriteria.Nominal != null && nominalAxis != null && centerCriteria.Actual != null)
            {
                var d = centerCriteria.Actual.DistanceFromAxisToPoint(centerCriteria.Nominal, nominalAxis);
                distanceToAxisCriteria.Actual = d;
                distanceToAxisCriteria.Nominal = 0;
                distanceToAxisCriteria.ComputeDelta();
            }

            // Every criterion is added even when empty, so the layout does not depend on which
            // data was available.
            set.Items.Add(originX);
            set.Items.Add(originY);
            set.Items.Add(originZ);
            set.Items.Add(majorAxisCriteria);
            set.Items.Add(minorAxisCriteria);
            set.Items.Add(originMag);
            set.Items.Add(distanceToAxisCriteria);

            set.Items.Add(angleBetweenCriteria);
            set.Items.Add(originR);
            set.Items.Add(originTheta);

            AddMaxFitErrorToCriteriaSetIfNeeded(set);

            return set;
        }

        /// <summary>
        /// Each group is skipped when its tolerance is zero or negative. For example, (0.1, 0,
        /// 0.02) yields eight length items plus MaxFitError and no angle items.
        /// </summary>
        public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
        {
            var preferences = new ToleranceSet();

            if (lengthTolerance > 0)
            {
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.OriginX, lengthTolerance));
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.OriginY, lengthTolerance));
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.OriginZ, lengthTolerance));
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.OriginMag, lengthTolerance));
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.MajorAxis, lengthTolerance));
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.MinorAxis, lengthTolerance));
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.DistanceToAxis, lengthTolerance));
            }
            if (angleTolerance > 0)
            {
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.AngleBetween, angleTolerance));
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.OriginTheta, angleTolerance));
            }
            if (featureFitTolerance > 0)
            {
                preferences.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
            }

            // Returns null rather than an empty set when all three tolerances are zero or
            // negative.
            return preferences.Any() ? preferences : null;
        }

        /// <summary>
        /// Returns null when the construction, either toy, either validity or either frame is
        /// missing; otherwise returns two linear errors and three angular errors.
        /// </summary>
        public override Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction)
        {
            var nominalThing = construction?.GetNominal();
            // An actual that is not a PhysicalToy yields null.
            var actThing = construction?.GetActual() as PhysicalToy;

            if (nominalThing == null || actThing == null)
            {
                return null;
            }
            if (!nominalThing.Valid || !actThing.Valid)
            {
                return null;
            }

            var nominalGeom = nominalThing.GetGeometry();
            var actGeom = actThing.GetGeometry();

            var nominalFrame = nominalGeom?.Frame;
            var actualFrame = actGeom?.Frame;

            if (nominalFrame == null || actualFrame == null)
            {
                return null;
            }

            var nominalX = nominalFrame.GetXAxis();
            var actualX = actualFrame.GetXAxis();

            double angleBetween = nominalX.AngleBetween(actualX, true);

            // Only x and y of this point are kept below, so an offset along the nominal frame's z
            // is not reported.
            var actualCenterInNominal = !nominalFrame * actualFrame.GetTranslation();

            // Item1 and Item2 become the first two angular errors; the x-axis angle is third.
            var zErrors = actualFrame.GetZAxis().GetAngularDeviationFromZAxisInFrame(nominalFrame, true);

            var linearErrors = new double[] { actualCenterInNominal.x, actualCenterInNominal.y };
            var angularErrors = new double[] { zErrors.Item1, zErrors.Item2, angleBetween };

            return new Tuple<double[], double[]>(linearErrors, angularErrors);
        }

        /// <summary>
        /// Base runs first, then missing settings are replaced, then schema steps run in order. A
        /// schema-0 file gets both steps, a schema-1 file only the second. Stamping FileSchema
        /// afterwards keeps the steps from running again on this instance.
        /// </summary>
        public override void PostDeserialize()
        {
            base.PostDeserialize();

            if (TypedSettings == null)
            {
                Settings = new EllipseBehaviorSettings();
            }

            if (_schema < 1)
            {
                this.ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod, false);
            }
            if (_schema < 2)
            {
                // Also runs after the schema-0 conversion, so a converted legacy method is
                // replaced by fit-to-points.
                DesiredConstructionMethod = ConstructionMethod.FitToPoints;
            }
            _schema = FileSchema;
        }

        /// <summary>
        /// The base returns a new list on each call, so the additions here affect only this result.
        /// </summary>
        public override List<Type> ValidGdtCheckTypesForBehavior()
        {
            var ret = base.ValidGdtCheckTypesForBehavior();
            ret.Add(typeof(GDTCheckTruePositionToy));
            ret.Add(typeof(GDTCheckCompositeTruePositionToy));
            ret.Add(typeof(GDTCheckConcentricityToy));
            return ret;
        }

        /// <summary>
        /// Overrides the base default of false.
        /// </summary>
        public override bool CanBeDatum => true;
    }

    [Serializable]
    public class EllipseBehaviorSettings : GeometryConstructionBehaviorSettings
    {
        public GeometryPlanarSettings Planar = new GeometryPlanarSettings();
        public GeometryRadialSettings Radial = new GeometryRadialSettings();

        /// <summary>
        /// SetDefaults replaces Radial; Planar keeps the instance its field initializer created.
        /// </summary>
        public EllipseBehaviorSettings()
        {
            SetDefaults();
        }

        /// <summary>
        /// copy
        /// </summary>
        public EllipseBehaviorSettings(EllipseBehaviorSettings source)
        {
            // Field initializers run before this body, so Set fills this object's own Planar and
            // Radial instances.
            Set(source);
        }

        /// <summary>
        /// Base values are copied first; sub-settings are taken only from another
        /// EllipseBehaviorSettings, and any other source leaves Planar and Radial unchanged.
        /// </summary>
        public override void Set(ConstructionBehaviorSettings source)
        {
            base.Set(source);

            if (source is EllipseBehaviorSettings s)
            {
                Planar.Set(s.Planar);
                Radial.Set(s.Radial);
            }
        }

        #region SERIALIZATION AND COPY FUNCTIONS

        /// <summary>
        /// Runs before the stream's fields are applied, so a stream without Radial still ends with
        /// a non-null Radial. The default parameter lets the constructor call it without a context.
        /// </summary>
        [OnDeserializing]
        protected void SetDefaults(StreamingContext c = default)
        {
            base.SetDefaults(c);
            Radial = new GeometryRadialSettings();
        }

        #endregion SERIALIZATION AND COPY FUNCTIONS
    }
}
