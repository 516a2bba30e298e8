/*
 * Builds a coordinate frame for a construction from three input buckets: primary axis, secondary
 * axis and origin. BuildIt locks the construction and extracts nominal and actual axis and origin
 * items. In the axes mode each item comes from its own bucket; in the object mode all three come
 * from the transform of a single object. MakeFrameFromExtractedItems turns each triple into an
 * NTransform through FrameFactory.MakeFrame, using FrameWizardBehaviorSettings. The nominal frame
 * is stored as a computed nominal FrameToy and the actual frame is applied to the actual FrameToy.
 * MakeInputContainers must create the three prescribed child buckets before BuildIt can find them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Optimization;
using System.Linq;
using System;
using Point = GARSALIA.Geometry.Point;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class FrameWizardBehavior : ConstructionBehavior
    {
        /// <summary>
        /// Null when Settings holds another type; MakeFrameFromExtractedItems dereferences it
        /// without a check, so the constructor and PostDeserialize must keep a
        /// FrameWizardBehaviorSettings in place.
        /// </summary>
        public FrameWizardBehaviorSettings TypedSettings => Settings as FrameWizardBehaviorSettings;

        public override string DescriptiveName => Strings.Frame;

        public FrameWizardBehavior()
        {
            Settings = new FrameWizardBehaviorSettings();
        }

        /// <summary>
        /// BuildIt casts the construction's actual physical toy to FrameToy, so this factory and
        /// that cast must agree on the toy type.
        /// </summary>
        public override MetrologyBuildingToy MakeToy()
        {
            return new FrameToy();
        }

        /// <summary>
        /// Shared by all instances; only the plane, line and point offset case writes to it.
        /// </summary>
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger( nameof( FrameWizardBehavior ) );

        /// <summary>
        /// Returns true only when the actual frame was built and applied. The computed nominal may
        /// still be updated on a false return. Failures set ReasonComputationIsInvalid, except the
        /// missing-bucket returns, which only delete the nominal.
        /// </summary>
        public override bool BuildIt( InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges )
        {
            DataExtractionHelpers.AxisExtractionResults primaryVec, secondaryVec;
            OriginExtractionResults originVec;
            bool newFrameValid = true;

            // The lock covers bucket reading and extraction only; building and storing the frames
            // below runs outside it.
            lock ( construction )
            {
                // These indices match the children created in MakeInputContainers; a child that is
                // not an InputBucket reads as null here.
                var primaryVecBucket = data.GetPrescribedChildsToy( ( int ) FrameWizardContainerIndex.PrimaryAxis ) as InputBucket;
                var secondaryVecBucket = data.GetPrescribedChildsToy( ( int ) FrameWizardContainerIndex.SecondaryAxis ) as InputBucket;
                var originVecBucket = data.GetPrescribedChildsToy( ( int ) FrameWizardContainerIndex.Origin ) as InputBucket;

                // Null settings and the BestFitAlignment method both take the else branch, so they
                // behave like FromAxes.
                if ( TypedSettings?.DesiredMethod == FrameWizardBehaviorSettings.FrameWizardMethod.FromObject )
                {
                    if ( primaryVecBucket == null )
                    {
                        construction.DeleteComputedNominal();
                        return false;
                    }

                    // In this mode the primary bucket alone supplies both axes and the origin,
                    // through ObjectExtractionItem.GetComponents.
                    var objects = ExtractObjectFromBucket( primaryVecBucket );

                    // Each side is null unless its toys are all valid and number exactly one, so
                    // this fails when neither side found a single object.
                    if ( objects?.actual == null && objects?.nominal == null )
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Missing_a_single_object );
                        construction.DeleteComputedNominal();
                        return false;
                    }

                    ( primaryVec, secondaryVec, originVec ) = objects.GetComponents();

                    // An optional origin bucket overrides the object's origin, but only when it
                    // yields an origin on at least one side.
                    if ( originVecBucket != null )
                    {
                        // With null axes, only point toys and point-reducible toys can give an
                        // origin; the plane and line intersection cases return null.
                        var originObject = ExtractOriginFromBucket( originVecBucket, null, null );

                        if ( originObject.actual != null || originObject.nominal != null )
                        {
                            originVec = originObject;
                        }
                    }

                    // In this mode the secondary bucket must yield nothing; any extracted
                    // secondary axis rejects the build.
                    var secondaryObject = DataExtractionHelpers.ExtractAxisFromBucket( secondaryVecBucket, originVec );

                    if ( secondaryObject.actual != null || secondaryObject.nominal != null )
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Secondary_axis_not_allowed_for_selected_method );
                        construction.DeleteComputedNominal();
                        return false;
                    }
                }
                else
                {
                    if ( primaryVecBucket == null || secondaryVecBucket == null || originVecBucket == null )
                    {
                        construction.DeleteComputedNominal();
                        return false;
                    }

                    // The origin is extracted twice. The first pass, without axes, gives the axis
                    // extraction a reference origin. The second pass uses the extracted axes, so
                    // an origin taken from a plane or line intersection can form. For example, if
                    // the origin bucket holds one plane, the first pass gives null items and the
                    // second intersects that plane with the primary and secondary planes.
                    var tempOriginVec = ExtractOriginFromBucket( originVecBucket, null, null );

                    primaryVec = DataExtractionHelpers.ExtractAxisFromBucket( primaryVecBucket, tempOriginVec );
                    secondaryVec = DataExtractionHelpers.ExtractAxisFromBucket( secondaryVecBucket, tempOriginVec );
                    originVec = ExtractOriginFromBucket( originVecBucket, primaryVec, secondaryVec );

                    // Each missing component gets its own message, checked in the order primary,
                    // secondary, origin.
                    if ( primaryVec == null )
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Missing_valid_primary_axis_object );
                        construction.DeleteComputedNominal();
                        return false;
                    }
                    if ( secondaryVec == null )
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Missing_valid_secondary_axis_object );
                        construction.DeleteComputedNominal();
                        return false;
                    }
                    if ( originVec == null )
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Missing_valid_origin_object );
                        construction.DeleteComputedNominal();
                        return false;
                    }
                }
            }

            // Only the actual side is checked here; the nominal frame is still rebuilt below even
            // when actual data is incomplete.
            if ( primaryVec.actual?.axis == null ||
                 secondaryVec.actual?.axis == null ||
                 originVec.actual?.origin == null )
            {
                newFrameValid = false;
            }

            // Returns false when any nominal item is null, and the else branch then removes any
            // earlier computed nominal.
            if ( MakeFrameFromExtractedItems( primaryVec.nominal, secondaryVec.nominal, originVec.nominal, out var nominalTransform ) )
            {
                FrameToy nominalToy = new FrameToy
                {
                    Name = construction.Name + " " + Strings.Computed_Nominal
                };
                nominalToy.SetFrame( nominalTransform );
                construction.SetComputedNominal( nominalToy, true );
            }
            else
            {
                construction.DeleteComputedNominal();
            }

            // Checked after the nominal update, so a valid nominal frame is kept even when the
            // actual frame cannot be defined.
            if ( !newFrameValid )
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Missing_data_to_define_actual_frame );
                return false;
            }

            if ( !MakeFrameFromExtractedItems( primaryVec.actual, secondaryVec.actual, originVec.actual, out var actualTransform ) )
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey( () => Strings.Invalid_frame_definition );
                return false;
            }

            // If the actual toy is not a FrameToy, no frame is stored, yet the method still
            // returns true.
            FrameToy actual = construction.GetActualPhysicalToyOrAdd() as FrameToy;

            if ( actual != null )
            {
                actual.SetFrame( actualTransform );
                actual.Name = construction.Name + " " + Strings.Actual;
            }

            return true;
        }

        /// <summary>
        /// Takes each axis direction from the Z axis of its transform and applies optional
        /// reversals. It can project the origin, then calls FrameFactory.MakeFrame and can apply
        /// the plane, line and point offset. newFrame stays null when an input item is null.
        /// </summary>
        bool MakeFrameFromExtractedItems( DataExtractionHelpers.AxisExtractionItem primaryVec, DataExtractionHelpers.AxisExtractionItem secondaryVec, OriginExtractionItem originVec, out NTransform newFrame )
        {
            newFrame = null;

            if ( primaryVec == null || secondaryVec == null || originVec == null )
            {
                return false;
            }

            NUnitVector primaryAxisVec = primaryVec.axis.GetZAxis();

            if ( TypedSettings.PrimaryAxisReversed )
            {
                primaryAxisVec.Reverse();
            }

            NUnitVector secondaryAxisVec = secondaryVec.axis.GetZAxis();

            if ( TypedSettings.SecondaryAxisReversed )
            {
                secondaryAxisVec.Reverse();
            }

            // Projects onto the plane through the primary geometry's frame, and writes the result
            // back into originVec.origin, so the item passed in is changed.
            if ( TypedSettings.ProjectOriginToPrimaryPlane && primaryVec.geometry != null )
            {
                var projPlane = new Plane { Frame = primaryVec.geometry.Frame };
                originVec.origin = projPlane.ProjectPointToPlane( originVec.origin );
            }

            var errorMessage = "";

            // Places the two axis vectors on the chosen frame components and applies the desired
            // origin values and rotation angles; errorMessage is not used afterward.
            if ( !FrameFactory.MakeFrame( originVec.origin, TypedSettings.DesiredOriginValues.GetNVector(),
                TypedSettings.FrameRotationAngles, TypedSettings.TranslateBeforeRotating,
                primaryAxisVec, TypedSettings.PrimaryAxisComponent,
                secondaryAxisVec, TypedSettings.SecondaryAxisComponent,
                out newFrame, out errorMessage ) )
            {
                return false;
            }

            // Applies only when the primary geometry is a Plane, the secondary a Line and the
            // origin came from a point toy; origins from other sources leave geometry null and
            // skip this case.
            if ( TypedSettings.OffsetOriginInSecondaryAndTertiaryDirectionForPlaneLinePoint &&
                originVec.geometry != null &&
                primaryVec.geometry != null &&
                secondaryVec.geometry != null &&
                primaryVec.geometry is Plane &&
                secondaryVec.geometry is Line )
            {
                logger.Info( "FrameWizard - special case of Plane, Line, point." );

                // The point's target offset is used twice: first along the secondary axis, then
                // along the third axis.
                double distance = originVec.geometry.GetTargetOffset();

				Line line = secondaryVec.geometry as Line;

				NUnitVector xAxisLine = newFrame.GetAxis( TypedSettings.PrimaryAxisComponent );
				NUnitVector yAxisLine = newFrame.GetAxis( TypedSettings.SecondaryAxisComponent );
                // The product of the frame's primary and secondary axes; it serves below as the
                // normal of the plane through the line.
                NUnitVector zAxisLine = xAxisLine * yAxisLine;

                double offset = distance;
                NUnitVector pointdirection = originVec.geometry.GetProbingDirection();

                // The offset sign follows the probing direction. For example, with distance 2 and
                // a probing direction opposite the secondary axis (negative dot), offset becomes
                // -2 and the point moves 2 along the negative secondary axis. A null probing
                // direction keeps +2.
                if ( pointdirection != null && yAxisLine.Dot( pointdirection ) < 0 )
                {
                    offset = -offset;
                }

                NVector offsetOriginPoint = originVec.origin + yAxisLine * offset;

                // Project offset point to XY plane of line frame.
				var xyPlaneOfLine = new Plane();
                // A plane through the line's origin with zAxisLine as its normal; projecting onto
                // it removes the point's height relative to the line.
                xyPlaneOfLine.Frame.SetOriginAndZAxis( line.Frame.GetTranslation(), zAxisLine );
                offsetOriginPoint = xyPlaneOfLine.ProjectPointToPlane( offsetOriginPoint );

                // The point is then raised by the full distance along the third axis.
                offsetOriginPoint += zAxisLine * distance;

                // The translation is set so that the desired origin values, rotated by the frame,
                // land on the offset point: translation = point − R·desired. With desired values
                // of zero, the translation equals offsetOriginPoint.
                NVector current = newFrame.MultiplyRot( TypedSettings.DesiredOriginValues.GetNVector() );

                newFrame.SetTranslation( offsetOriginPoint - current );
            }

            return true;
        }

        /// <summary>
        /// Ensures the three prescribed child buckets exist so BuildIt can look them up by index;
        /// does nothing more if the construction has no input bucket.
        /// </summary>
        public override void MakeInputContainers( Construction construction )
        {
            base.MakeInputContainers( construction );
            InputBucket data = construction.GetInputBucketOrAdd();

            if ( data == null )
            {
                return;
            }

            data.GetPrescribedChildsToyOrAdd( ( int ) FrameWizardContainerIndex.PrimaryAxis );
            data.GetPrescribedChildsToyOrAdd( ( int ) FrameWizardContainerIndex.SecondaryAxis );
            data.GetPrescribedChildsToyOrAdd( ( int ) FrameWizardContainerIndex.Origin );
        }

        /// <summary>
        /// The inputs live in three prescribed child buckets rather than one.
        /// </summary>
        public override bool HasSingleInputBucket() => false;


        /// <summary>
        /// Nominal and actual origins are extracted separately from the bucket's child toys and
        /// drilled containers. Null axis results pass null items through ?., which turns off the
        /// plane and line cases.
        /// </summary>
        static OriginExtractionResults ExtractOriginFromBucket( MetrologyBuildingToy bucket, DataExtractionHelpers.AxisExtractionResults primaryVec, DataExtractionHelpers.AxisExtractionResults secondaryVec )
        {
            var results = new OriginExtractionResults();

            var ( nominalToys, actualToys ) = DataExtractionHelpers.GetNominalAndActualToys( bucket.GetChildToysAndDrillContainers() );

            results.nominal = ExtractOriginFromToys( primaryVec?.nominal, secondaryVec?.nominal, nominalToys );
            results.actual = ExtractOriginFromToys( primaryVec?.actual, secondaryVec?.actual, actualToys );

            return results;
        }

        static OriginExtractionItem ExtractOriginFromToys( DataExtractionHelpers.AxisExtractionItem primaryVec, DataExtractionHelpers.AxisExtractionItem secondaryVec, IList<PhysicalToy> physToys )
        {
            // A single invalid toy rejects that whole side (nominal or actual).
            if ( physToys.Any( toy => !toy.Valid ) )
            {
                return null;
            }

            var results = new OriginExtractionItem();
            var toys = physToys.ToList<Toy>();

            // Sources are tried in order: a point toy, then any point-reducible object, then one
            // plane intersected with the primary and secondary planes, then one line intersected
            // with the secondary line. The first match wins, and index 0 is used when several
            // match.
            var points = toys.GetSpecificToys<PointToy>();

            // user specified point?
            if ( ( points?.Count ?? 0 ) > 0 )
            {
                results.geometry = points[ 0 ];
                results.origin = results.geometry.GetNVector();
                return results;
            }

            // or just some point reducible geometry object (e.g. sphere etc)?
            var anyGeom = toys.GetSpecificToys<IPointReducible>();

            // geometry stays null here, so origin projection still works but the plane, line and
            // point offset is skipped for such origins.
            if ( anyGeom.Count >= 1 )
            {
                results.origin = anyGeom[ 0 ].GetReduciblePoint();
                return results;
            }

            var planes = physToys.GetSpecificToys<PlaneToy>();

            // point from 3 planes
            if ( planes.Count == 1 )
            {
                // The three-plane intersection needs both axes; a failed intersection falls
                // through to the line check.
                if ( primaryVec == null || secondaryVec == null )
                {
                    return null;
                }

                if ( !( primaryVec.geometry is Plane ) || !( secondaryVec.geometry is Plane ) )
                {
                    return null;
                }

                // The two axis planes are rebuilt from the axis transforms and intersected with
                // the bucket's bounded plane.
                if ( PointFactory.MakePoint( new Plane( primaryVec.axis ), new Plane( secondaryVec.axis ),
                    planes[ 0 ].BoundedPlaneGeom, out var pPoint, out var errorMessage ) )
                {
                    results.origin = pPoint;
                    return results;
                }
            }

            var lines = physToys.GetSpecificToys<LineToy>();

            if ( lines.Count == 1 )
            {
                if ( secondaryVec == null )
                {
                    return null;
                }

                // The secondary axis transform becomes a line that is intersected with the single
                // line in the bucket.
                if ( secondaryVec.geometry is Line )
                {
                    var secondaryLine = new Line { Transform = secondaryVec.axis };

                    if ( PointFactory.MakePoint( secondaryLine, lines[ 0 ].LineGeom, out var pPoint, out var errorMessage ) )
                    {
                        results.origin = pPoint;
                        return results;
                    }
                }
            }
            // Also reached when the bucket holds two or more planes or lines, since those cases
            // require exactly one.
            return null;
        }

        static ObjectExtractionResults ExtractObjectFromBucket( MetrologyBuildingToy bucket )
        {
            ObjectExtractionResults results = new ObjectExtractionResults();

            var (nominalToys, actualToys) = DataExtractionHelpers.GetNominalAndActualToys( bucket.GetChildToysAndDrillContainers() );

            results.nominal = ExtractObjectFromToys( nominalToys );
            results.actual = ExtractObjectFromToys( actualToys );

            return results;
        }

        static ObjectExtractionItem ExtractObjectFromToys( IList<PhysicalToy> physToys )
        {
            // Exactly one valid toy is required; an empty list or two toys give null for that
            // side.
            if ( physToys.Any( toy => !toy.Valid ) || physToys.Count != 1 )
            {
                return null;
            }

            var chosenToy = physToys.First();

            return new ObjectExtractionItem
            {
                toy = chosenToy,
                objectFrame = chosenToy.Transform.MakeCopy(),
                soleInputInstrument = chosenToy.GetSoleInstrument()
            };
        }

        public override void PostDeserialize()
        {
            base.PostDeserialize();

            if ( TypedSettings == null )
            {
                Settings = new FrameWizardBehaviorSettings();
            }
        }

        /// <summary>
        /// nominal starts null while actual starts as an empty item. An empty item's GetComponents
        /// yields nulls, so both defaults end up as null components.
        /// </summary>
        public class ObjectExtractionResults
        {
            public ObjectExtractionItem nominal;
            public ObjectExtractionItem actual = new ObjectExtractionItem();

            public (DataExtractionHelpers.AxisExtractionResults primaryAxis, DataExtractionHelpers.AxisExtractionResults secondaryAxis,
                OriginExtractionResults origin) GetComponents()
            {
                var actualSides = actual?.GetComponents();
                var nominalSides = nominal?.GetComponents();

                var primaryAxis = new DataExtractionHelpers.AxisExtractionResults { actual = actualSides?.primaryAxis, nominal = nominalSides?.primaryAxis };
                var secondaryAxis = new DataExtractionHelpers.AxisExtractionResults { actual = actualSides?.secondaryAxis, nominal = nominalSides?.secondaryAxis };
                var origin = new OriginExtractionResults { actual = actualSides?.origin, nominal = nominalSides?.origin };

                return (primaryAxis, secondaryAxis, origin);
            }
        }

        public class ObjectExtractionItem
        {
            public NTransform objectFrame;
            public PhysicalToy toy;
            public Instrument soleInputInstrument;

            public (DataExtractionHelpers.AxisExtractionItem primaryAxis, DataExtractionHelpers.AxisExtractionItem secondaryAxis, OriginExtractionItem origin)
                GetComponents()
            {
                // This function does not depend on the measured instruments (angular head type etc).
                if ( objectFrame == null || toy == null )
                {
                    return ( null, null, null );
                }

                // The primary axis uses the object frame itself, whose Z axis MakeFrame takes. The
                // secondary frame is turned 90 degrees about Y, so its Z axis lies perpendicular
                // to the primary one.
                NTransform primaryFrame = objectFrame.MakeCopy();
                NTransform secondaryFrame = objectFrame.MakeCopy();

                secondaryFrame.Flip90DegAboutY();

                var primaryAxis = new DataExtractionHelpers.AxisExtractionItem { axis = primaryFrame };
                var secondaryAxis = new DataExtractionHelpers.AxisExtractionItem { axis = secondaryFrame };
                // No PointToy is attached, so the plane, line and point offset never applies to an
                // origin taken from the object.
                var origin = new OriginExtractionItem { origin = objectFrame.GetTranslation() };

                return ( primaryAxis, secondaryAxis, origin );
            }
        }
    }

    /// <summary>
    /// Both fields are overwritten by ExtractOriginFromBucket. The default actual item has a null
    /// origin, which BuildIt treats as missing actual data.
    /// </summary>
    public class OriginExtractionResults
    {
        public OriginExtractionItem nominal;
        public OriginExtractionItem actual = new OriginExtractionItem();
    }

    public class OriginExtractionItem
    {
        public NVector origin;
        /// <summary>
        /// Set only when the origin came from a point toy; MakeFrameFromExtractedItems uses it for
        /// the target offset and probing direction.
        /// </summary>
        public PointToy geometry;
        public Instrument soleInputInstrument;
    }

    [Serializable]
    public class FrameWizardBehaviorSettings : ConstructionBehaviorSettings
    {
        /// <summary>
        /// BuildIt tests only for FromObject; FromAxes and BestFitAlignment both follow the
        /// separate-axes path.
        /// </summary>
        public enum FrameWizardMethod { FromAxes, FromObject, BestFitAlignment }

        /// <summary>
        /// Coordinates the origin point should have in the new frame; the offset case reads them to
        /// compute the translation.
        /// </summary>
        public NVector DesiredOriginValues;
        public bool ProjectOriginToPrimaryPlane;
        /// <summary>
        /// Turns on the extra offset in MakeFrameFromExtractedItems for a plane primary, a line
        /// secondary and a point origin.
        /// </summary>
        public bool OffsetOriginInSecondaryAndTertiaryDirectionForPlaneLinePoint;

        public NVector.Component PrimaryAxisComponent;
        public bool PrimaryAxisReversed;
        public NVector.Component SecondaryAxisComponent;
        public bool SecondaryAxisReversed;
        public NAngleVector FrameRotationAngles;
        public bool TranslateBeforeRotating;

        public FrameWizardMethod DesiredMethod;

        public FrameWizardBehaviorSettings() : base()
        {
            SetDefaults();
        }

        public FrameWizardBehaviorSettings( FrameWizardBehaviorSettings source ) : base()
        {
            Set( source );
        }

        /// <summary>
        /// Runs before fields are read from a stream, so fields absent from the stream keep these
        /// defaults; the constructor also calls it directly.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        protected void SetDefaults( System.Runtime.Serialization.StreamingContext c = default( System.Runtime.Serialization.StreamingContext ) )
        {
            base.SetDefaults( c );
            DesiredOriginValues = new NVector();
            // By default the primary axis maps to Z and the secondary to X; the reversal flags
            // keep their type defaults of false.
            PrimaryAxisComponent = NVector.Component.Z;
            SecondaryAxisComponent = NVector.Component.X;
            ProjectOriginToPrimaryPlane = false;
            OffsetOriginInSecondaryAndTertiaryDirectionForPlaneLinePoint = false;
            FrameRotationAngles = new NAngleVector();
            TranslateBeforeRotating = true;

            DesiredMethod = FrameWizardMethod.FromAxes;
        }

        /// <summary>
        /// Vector members are taken through MakeCopy, while flags, components and the method are
        /// assigned directly.
        /// </summary>
        public void Set( FrameWizardBehaviorSettings source )
        {
            base.Set( source );
            DesiredOriginValues = source.DesiredOriginValues.MakeCopy();
            ProjectOriginToPrimaryPlane = source.ProjectOriginToPrimaryPlane;
            OffsetOriginInSecondaryAndTertiaryDirectionForPlaneLinePoint = source.OffsetOriginInSecondaryAndTertiaryDirectionForPlaneLinePoint;
            PrimaryAxisComponent = source.PrimaryAxisComponent;
            PrimaryAxisReversed = source.PrimaryAxisReversed;
            SecondaryAxisComponent = source.SecondaryAxisComponent;
            SecondaryAxisReversed = source.SecondaryAxisReversed;
            FrameRotationAngles = source.FrameRotationAngles.MakeCopy();
            TranslateBeforeRotating = source.TranslateBeforeRotating;
            DesiredMethod = source.DesiredMethod;
        }
    }
}
