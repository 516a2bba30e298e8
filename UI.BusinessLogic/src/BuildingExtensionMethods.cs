/*
 * Extension helpers over the building's tree of things, cubbies and toys. GetFacade resolves a
 * thing's facade through the IoC facade manager, and that facade then serves view models,
 * measurement-order cubbies and constructions that use a projection plane. Some helpers climb
 * parent chains, such as GDT bucket holders, colorizer or vector-settings view models and drawing
 * ancestors. Others walk down children to build hierarchy text, find weight toys or read input
 * buckets. The rest compare fit summaries within tolerance, read or write tolerances by toy type
 * and read endpoints, plane distances and offsets. Null input mostly gives null, -1 or an empty
 * list, while toy types with no case throw.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using GARSALIA.Fitting.Geometry;
using UI.Interfaces.Data;
using UI.BusinessLogic.Facade;
using GARSALIA.Instruments;
using GARSALIA.Instruments.Interface;
using GARSALIA.GDT;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Injection;
using UI.BusinessLogic.ViewModels.Toys;

namespace UI.BusinessLogic
{
    public static class BuildingExtensionMethods
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(BuildingExtensionMethods));


        /// <summary>
        /// Asks the IoC container's facade manager for the facade of the thing's building; a null
        /// thing returns null without touching the container.
        /// </summary>
        [DebuggerStepThrough]
        public static IFacade GetFacade(this Thing thing)
        {
            if(thing != null)
                return IoC.GetInstance<IFacadeManager>().FacadeForBuilding(thing.GetBuilding());

            return null;
        }

        

        #region Measurement (Fit) Features

        
        /// <summary>
        /// Returns the Cubby children of the play list from GetPlayListOrAdd. A null facade gives a
        /// new empty list rather than null, so callers can iterate or call IndexOf on the result
        /// directly.
        /// </summary>
        [DebuggerStepThrough]
        public static List<Cubby> GetMeasurementFeaturesCubbies(this IFacade facade)
        {
            return facade?.Building.GetPlayListOrAdd().Children.OfType<Cubby>().ToList() ?? new List<Cubby>();
        }

        /// <summary>
        /// Returns the Measurement (Fit) order cubby that has the specified measurementTarget as data, or null if not found.
        /// </summary>
        [DebuggerStepThrough]
        public static Cubby GetMeasurementOrderCubbyForMeasurementTarget(this IFacade facade, IMeasurementTarget measurementTarget)
        {
            // A null facade returns null before the building is used.
            if (facade == null)
                return null;

            // The target is cast with as, so any IMeasurementTarget that is not a
            // MetrologyBuildingToy reaches the search as null.
            return facade.Building.GetPlayListOrAdd().FindPlayToyFromData(measurementTarget as MetrologyBuildingToy);
        }

        

        /// <summary>
        /// Combines the two helpers above, so a null facade is handled: the list comes back empty
        /// and the cubby lookup gives null, which gives -1.
        /// </summary>
        [DebuggerStepThrough]
        public static int GetIndexOfCubbyWithFeature(this IFacade facade, IMeasurementTarget target)
        {
            List<Cubby> measurementOrderCubbies = facade.GetMeasurementFeaturesCubbies();

            Cubby cubbyForMeasurementTarget = facade.GetMeasurementOrderCubbyForMeasurementTarget(target);

            // When no cubby holds the target, -1 is returned without searching the list.
            if (cubbyForMeasurementTarget == null)
                return -1;

            // IndexOf also gives -1 when the found cubby is not one of the Cubby children of the
            // play list.
            return measurementOrderCubbies.IndexOf(cubbyForMeasurementTarget);
        }

        #endregion





        /// <summary>
        /// Two nulls are equal and a single null is unequal. Otherwise validity must match and each
        /// part is compared through its own IsEqual extension, which for the weight uses the
        /// tolerance-based overload below.
        /// </summary>
        public static bool IsEqual(this ResidualContributorSummary me, ResidualContributorSummary other)
        {
            if (me == null && other == null)
                return true;
            if (me == null || other == null)
                return false;

            return me.IsValid == other.IsValid &&
                   me.SummaryResultsAngular.IsEqual(other.SummaryResultsAngular) &&
                   me.SummaryResultsLinear.IsEqual(other.SummaryResultsLinear) &&
                   me.ResidualCubbyToyPair.IsEqual(other.ResidualCubbyToyPair) &&
                   me.WeightUsed.IsEqual(other.WeightUsed);
        }

        /// <summary>
        /// Count must match exactly, while Avg, Rms and Max only need to agree within
        /// IsEqualWithinTolerance. This lets recomputed results with tiny floating-point
        /// differences still count as equal.
        /// </summary>
        public static bool IsEqual(this GARSALIA.Fitting.FitResults me, GARSALIA.Fitting.FitResults other)
        {
            if (me == null && other == null)
                return true;
            if (me == null || other == null)
                return false;

            return me.Avg.IsEqualWithinTolerance(other.Avg) &&
                   me.Count == other.Count &&
                   me.Rms.IsEqualWithinTolerance(other.Rms) &&
                   me.Max.IsEqualWithinTolerance(other.Max);
        }

        /// <summary>
        /// All three weights are compared within tolerance; null handling matches the other IsEqual
        /// overloads.
        /// </summary>
        public static bool IsEqual(this WeightToyLinearAngular me, WeightToyLinearAngular other)
        {
            if (me == null && other == null)
                return true;
            if (me == null || other == null)
                return false;

            return me.AngularWeight.IsEqualWithinTolerance(other.AngularWeight)
                && me.LinearWeight.IsEqualWithinTolerance(other.LinearWeight)
                && me.OverallWeight.IsEqualWithinTolerance(other.OverallWeight);
        }



        /// <summary>
        /// Returns null when either the source object or the toy it exposes is null. The optional
        /// facade is passed through, so when it is omitted the toy's own facade is resolved.
        /// </summary>
        [DebuggerStepThrough]
        public static IToyViewModel GetToyViewModel(this IExposeToy someClass, IFacade facade = null)
        {
            if (someClass == null)
                return null;

            var toy = someClass.GetToy();

            if (toy == null)
                return null;

            return toy.GetViewModel(facade);
        }



        /// <summary>
        /// Returns the first vm ancestor in the tree
        /// </summary>
        public static IProvideColorizationSettingsViewModel GetFirstColorizerVmAncestor(this Toy toy, IFacade facade)
        {
            // The holder's view model is fetched before the cloud checks below, so a holder with
            // no colorization view model returns null even for the special clouds.
            var toyHoldingMe = toy.GetMyIComputable(false, true);

            var toyHoldingMeVm = ((Toy)toyHoldingMe).GetViewModel(facade) as IProvideColorizationSettingsViewModel;

            //if the holder is null, exit early
            if (toyHoldingMeVm == null)
                return toyHoldingMeVm;

            // A construction's feature-extraction cloud does not inherit the construction's
            // colorization settings, so null is returned even though the holder has a colorizer
            // view model.
            if (toyHoldingMe is Construction construction &&
                construction.GetFeatureExtractionCloud() == toy)
                    return null;

            // The same exclusion applies to a bundle's voxel-reduced cloud.
            if (toyHoldingMe is CloudBundle bundle &&
                bundle.GetVoxelReducedCloud() == toy)
                return null;

            return toyHoldingMeVm;
        }


        /// <summary>
        /// Returns the first GDT bucket ancestor in the tree
        /// </summary>
        public static IGDTBucket GetFirstGDTBucketHolder(this Toy toy)
        {
            // Recursive climb: returns the nearest parent that is an IGDTBucket. The climb stops
            // with null at the first parent that is null or not a Toy, even if buckets exist
            // higher up.
            var holder = toy.GetParent() as Toy;

            if (holder != null)
            {
                if (holder is IGDTBucket bucket)
                    return bucket;

                return holder.GetFirstGDTBucketHolder();
            }

            return null;
        }


        /// <summary>
        /// Maps the three datum bucket tags to Primary, Secondary and Tertiary; any other tag
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static GDTDatumOrder GetDatumOrderFromPrescribedChild(this PrescribedChild child)
        {
            switch (child)
            {
                case PrescribedChild.DatumPrimaryBucket:
                    return GDTDatumOrder.Primary;
                case PrescribedChild.DatumSecondaryBucket:
                    return GDTDatumOrder.Secondary;
                case PrescribedChild.DatumTertiaryBucket:
                    return GDTDatumOrder.Tertiary;
                default:
                    throw new ArgumentOutOfRangeException("Should be one of three datums prescribed childs!");
            }
        }

        /// <summary>
        /// Picks the datum bucket for the order and collects its GeometryConstruction children,
        /// including those in drill containers. A missing bucket, or an order outside the three
        /// datums, leaves an empty list.
        /// </summary>
        public static List<GeometryConstruction> GetGeometriesInBucketRemovingChildrenInAncestorList(this GDTCheckToy checkToy, GDTDatumOrder order)
        {
            List<GeometryConstruction> geometriesList = new List<GeometryConstruction>();

            if (order == GDTDatumOrder.Primary)
                geometriesList = checkToy.GetDatumBucketPrimary()?.GetSpecificChildToysAndDrillContainers<GeometryConstruction>();

            if (order == GDTDatumOrder.Secondary)
                geometriesList = checkToy.GetDatumBucketSecondary()?.GetSpecificChildToysAndDrillContainers<GeometryConstruction>();

            if (order == GDTDatumOrder.Tertiary)
                geometriesList = checkToy.GetDatumBucketTertiary()?.GetSpecificChildToysAndDrillContainers<GeometryConstruction>();

            // The null-conditional calls above give null when the bucket is missing, so the list
            // is reset to empty here before it is projected.
            if (geometriesList == null)
                geometriesList = new List<GeometryConstruction>();

            var toyList = geometriesList.Select(t => t.GetToy()).ToList();

            // Building.RemoveChildToysWithAncestorInList prunes the toy list, and only the
            // GeometryConstruction entries of its result are kept.
            return Building.RemoveChildToysWithAncestorInList(toyList).OfType<GeometryConstruction>().ToList();
        }
        /// <summary>
        /// Any() starts enumerating, so a lazy sequence has its first element produced by this
        /// check.
        /// </summary>
        public static bool NotNullAndNotEmpty<T>(this IEnumerable<T> collection)
        {
            return collection != null && collection.Any();
        }



        /// <summary>
        /// Collects the constructions that use each plane. Distinct removes a construction that
        /// uses several of the given planes, so it appears once; the distinct sequence is evaluated
        /// lazily over the built list.
        /// </summary>
        public static IEnumerable<Construction> GetConstructionsUsingProjectionPlane(this IEnumerable<PlaneToy> planeToys, IFacade facade)
        {
            var constructionList = new List<Construction>();

            foreach(var p in planeToys)
            {
                constructionList.AddRange(facade.Building.GetConstructionsWhoUseThisProjectionPlane(p));
            }

            return constructionList.Distinct();
        }

        /// <summary>
        /// Takes the first holder of the cubby's parent and returns it only if it is a Cubby; a
        /// null cubby, parent or holder list gives null.
        /// </summary>
        [DebuggerStepThrough]
        public static Cubby FirstTreeNodeParent(this Cubby cubby)
        {
            return cubby?.GetParent()?.GetWhoHoldsMe()?[0] as Cubby;
        }

        /// <summary>
        /// Position of the cubby among its parent's children; -1 when the cubby, parent or child
        /// list is null, or when IndexOf does not find it.
        /// </summary>
        [DebuggerStepThrough]
        public static int IndexInParent(this Cubby cubby)
        {
            return cubby?.GetParent()?.GetChildren()?.IndexOf(cubby) ?? -1;
        }



        /// <summary>
        /// Finds ancestor drawing that holds this toy.
        /// </summary>
        public static DrawingToy FindDrawingAncestor(this Thing toy)
        {
            // A null start returns null before any paths are fetched.
            if (toy == null)
                return null;

            // Each path to the root is reversed and then walked. A break leaves only the current
            // path, and the next path is tried. The first DrawingToy found on any path is
            // returned.
            foreach (var path in toy.GetAllPathsToRoot())
            {
                path.Reverse();

                foreach (var thing in path)
                {
                    // The drawing test comes before the stop tests, so a drawing found at a
                    // boundary is still returned.
                    var drawingToy = thing.GetToy() as DrawingToy;
                    if (drawingToy != null)
                        return drawingToy;

                    // Instrument-configuration and detailed-feature-folder cubbies mark where the
                    // search along this path ends.
                    if (thing is Cubby aCubby)
                    {
                        // stop recursion when I reach certain cubbies
                        if (aCubby.ChildTag == (int)PrescribedChild.InstrumentConfiguration)
                            break;
                        if (aCubby.ChildTag == (int)PrescribedChild.DetailedFeatureFolders)
                            break;
                    }

                    var otherToy = thing.GetToy();
                    // The starting toy is exempt from the stop types, so searching from a color
                    // bar, callout or table does not end at the first step.
                    if (otherToy != toy)
                    {
                        if (otherToy is DrawingColorBar || otherToy is CalloutToy)
                            break;
                        if (otherToy is DrawingTable)
                            break;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true if the thing is not in the building
        /// </summary>
        public static bool IsDisconnected(this Thing thing)
        {
            // A null thing also counts as disconnected.
            return thing?.GetBuilding() == null;
        }

        /// <summary>
        /// <para>Returns the view model for the specified cubby, creating it if it doesn't exist or null if it could not be created.</para>
        /// </summary>
        [DebuggerStepThrough]
        public static Facade.CubbyViewModel GetViewModel(this Cubby cubby, IFacade facade = null)
        {
            // Without a facade, the cubby's own facade is used. Results that are not
            // Facade.CubbyViewModel, or a missing facade, give null.
            if(facade == null)
                facade = cubby?.GetFacade();

            return facade?.ViewModelForCubby(cubby) as Facade.CubbyViewModel;
        }


        /// <summary>
        /// <para>Returns the ToyViewModel for the specified toy, creating it if it doesn't exist or null if it could not be created.</para>
        /// </summary>
        [DebuggerStepThrough]
        public static IToyViewModel GetViewModel(this Toy toy, IFacade facade = null)
        {
            // Without a facade, the toy's own facade is resolved; a result that is not an
            // IToyViewModel becomes null.
            if (facade == null)
                facade = toy?.GetFacade();
            
            return facade?.ViewModelForToy(toy) as IToyViewModel;
        }

        /// <summary>
        /// <para>Returns the ToyViewModel for the specified toy, creating it if it doesn't exist or null if it could not be created.</para>
        /// </summary>
        [DebuggerStepThrough]
        public static T GetViewModel<T>(this Toy toy, IFacade facade = null) where T: class, IExposeToy
        {
            // Delegates to the non-generic overload and casts; a view model of another type gives
            // null.
            return toy.GetViewModel(facade) as T;
        }

        #region Point Toy Extensions

        /// <summary>
        /// Invalid toys give null. Cylinder and line geometries give their first endpoint, and any
        /// other geometry throws NotImplementedException.
        /// </summary>
        public static NVector GetBeginCoordinate(this PhysicalToy toy)
        {
            if(toy.Valid == false)
                return null;

            if (toy.GetGeometry() is Cylinder geometry)
            {
                geometry.GetEndPoints(out var begin, out var end);
                return begin;
            }

            if (toy.GetGeometry() is Line line)
            {
                line.GetEndPoints(out var begin, out var end);
                return begin;
            }

            throw new NotImplementedException();
        }


        /// <summary>
        /// Same dispatch as GetBeginCoordinate, but returns the second endpoint.
        /// </summary>
        public static NVector GetEndCoordinate(this PhysicalToy toy)
        {
            if (toy.Valid == false)
                return null;

            if (toy.GetGeometry() is Cylinder geometry)
            {
                geometry.GetEndPoints(out var begin, out var end);
                return end;
            }

            if (toy.GetGeometry() is Line line)
            {
                line.GetEndPoints(out var begin, out var end);
                return end;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Gives null for an invalid toy or one with no metrology building.
        /// </summary>
        public static double? DistanceFromOriginAlongNormal(this PlaneToy toy)
        {
            if (toy.Valid == false)
                return null;


            var building = toy.GetMetrologyBuilding();

            if (building == null)
                return null;


            // The plane's coefficients are taken in the building's working frame, so the distance
            // is measured from that frame's origin; only the distance output is returned.
            toy.BoundedPlaneGeom.GetCoefficientsInFrame(building.Converter.WorkingFrameRef, out var size, out double distance);
            return distance;
        }

        #endregion Point Toy Extensions

        #region ToleranceDouble associated with a given toy extensions

        /// <summary>
        /// Switch cases are tried in order. For a GeometryConstruction the first criterion tagged
        /// Tolerance is used, and null is returned if there is none. Alignment and comparison toys
        /// read it from their settings, and vector groups go through the view model helper. Other
        /// types throw NotImplementedException.
        /// </summary>
        public static ToleranceDouble GetToleranceFromToy(this Toy toy)
        {
            ToleranceDouble tolerance;

            switch (toy)
            {
                case GeometryConstruction construction:
                    tolerance = construction.CriteriaTolerances.Tolerances.FirstOrDefault(crit => crit.Tag == Criteria.Type.Tolerance)?.Tolerance;
                    break;

                case Alignment align:
                    tolerance = align.Behavior.Settings.Tolerance;
                    break;

                case ComparisonToy comparison:
                    tolerance = comparison.Settings.Tolerance;
                    break;

                case VectorGroupToy vectorGroup:
                    tolerance = VectorGroupToyViewModel.GetToleranceForVectorGroup(vectorGroup);
                    break;

                default:
                    throw new NotImplementedException();
            }

            return tolerance;
        }

        /// <summary>
        /// Rather than replacing the tolerance on the toy, this copies newTolerance into the object
        /// the getter returns. A null tolerance from the getter means nothing is changed, and types
        /// outside the four listed throw.
        /// </summary>
        public static void SetToleranceDoubleForToy(this Toy toy, ToleranceDouble newTolerance)
        {
            if(toy is Construction || toy is Alignment || toy is ComparisonToy || toy is VectorGroupToy)
            {
                var tolerance = toy.GetToleranceFromToy();
                tolerance?.Set(newTolerance);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        #endregion ToleranceDouble associated with a given toy extensions

        #region ToleranceDouble associated with a point toy

        /// <summary>
        /// Gives null for an invalid point or when it has no target offsets; otherwise the planar
        /// Offset.
        /// </summary>
        public static double? GetPlanarOffset(this PointToy toy)
        {            
            if (toy.Valid == false)
                return null;

            return toy.GetTargetOffsets()?.Offset;
        }

        /// <summary>
        /// Same as GetPlanarOffset but returns OffsetRadial.
        /// </summary>
        public static double? GetRadialOffset(this PointToy toy)
        {
            if (toy.Valid == false)
                return null;

            return toy.GetTargetOffsets()?.OffsetRadial;
        }

        #endregion ToleranceDouble associated with a point toy


        /// <summary>
        /// Returns the first vm ancestor in the tree
        /// </summary>
        public static IVectorGroupSettingsProvider GetFirstVectorSettingsVmAncestor(this Toy toy, IFacade facade)
        {
            // Recursive climb: looks up each Toy parent's view model through the given facade and
            // returns the first one that provides vector-group settings. The climb stops with null
            // at the first parent that is not a Toy.
            var holder = toy.GetParent() as Toy;

            if (holder != null)
            {
                var holderVm = holder.GetViewModel(facade) as IVectorGroupSettingsProvider;

                if (holderVm != null)
                    return holderVm;

                return holder.GetFirstVectorSettingsVmAncestor(facade);
            }


            return null;
        }

        /// <summary>
        /// Gets the VectorGroup for this toy
        /// </summary>
        public static VectorGroupToy GetVectorGroup(this Toy toy)
        {
            // Constructions, alignments and comparisons supply their own vector group, and a
            // vector group returns itself.
            switch(toy)
            {
                case Construction construction:
                    return construction.GetVectorGroup();

                case Alignment align:
                    return align.GetVectorGroup();

                case ComparisonToy comparison:
                    return comparison.GetVectorGroup();
                
                case VectorGroupToy vectorGroup:
                    return vectorGroup;

                default:
                    // prescribed child IDs are the same as the cubby labels for all parents of this child
                   return toy.GetPrescribedChildsToy((int)PrescribedChild.PrincipleAxisDirection) as VectorGroupToy;
            }
        }

        /// <summary>
        /// Gets the MakeVectorGroup option for this toy
        /// </summary>
        public static bool GetMakeVectorGroupOption(this Toy toy)
        {
            // Only constructions and alignments have this option; any other type throws
            // InvalidOperationException naming the type.
            switch (toy)
            {
                case Construction construction:
                    return construction.Behavior.Settings.MakeVectorGroupForFit;

                case Alignment align:
                    return align.Behavior.Settings.MakeVectorGroup;
                    
                default:
                    throw new InvalidOperationException("Need to define how to find VectorGroup settings for toys of type " + toy.GetType().Name);
            }
        }


        /// <summary>
        /// Returns null, not an empty list, when the tracker holds no deleted items. Otherwise it
        /// returns the non-null removed cubbies, which can be an empty list if only toys were
        /// deleted.
        /// </summary>
        public static List<Cubby> GetCubbies(this DeletionTracker tracker)
        {
            if (tracker.deletedItems != null && tracker.deletedItems.Any())
                return tracker.deletedItems.OfType<DeletedCubbyInfo>().Where(item => item.removedCubby != null).Select(item => item.removedCubby).ToList();

            return null;
        }

        /// <summary>
        /// Mirrors GetCubbies for removed toys, with the same null-versus-empty rule.
        /// </summary>
        public static List<Toy> GetToys(this DeletionTracker tracker)
        {
            if (tracker.deletedItems != null && tracker.deletedItems.Any())
                return tracker.deletedItems.OfType<DeletedToyInfo>().Where(item => item.removedToy != null).Select(item => item.removedToy).ToList();

            return null;
        }

        public static IEnumerable<Toy> GetCloudsInInputBucket(this Construction toy)
        {
            // Empty, never null: a null construction or missing input bucket returns this list
            // unchanged.
            var retVal = new List<Toy>();

            var inputBucket = toy?.GetInputBucket();
            if (inputBucket == null)
                return retVal;

            var childToys = inputBucket.GetChildToysAndDrillContainers();

            // Both cloud types have the same interface
            var clouds = childToys.GetSpecificToys<CloudToy>();
            var bundles = childToys.GetSpecificToys<CloudBundle>();

            // Bundles are added before plain clouds, so callers see bundles first.
            retVal.AddRange(bundles);
            retVal.AddRange(clouds);

            return retVal;
        }

        /// <summary>
        /// <para>Builds a text listing of the specified node's path followed by the paths of all its descendants.</para>
        /// <para>Each deeper level is indented by one more tab.</para>
        /// </summary>
        public static string GetChildrenHierarchyFromCubbyVm(this ICubbyViewModel child, int tabIndex = 0, RecursionSafety circularSafety = null)
        {
            // One RecursionSafety is shared down the whole recursion, and a node seen again
            // returns null. That null concatenates as empty text, so the repeated line shows only
            // its tabs.
            if (circularSafety == null)
                circularSafety = new RecursionSafety();

            if (circularSafety.HaveBeenHereBefore(child))
                return null;

            // Pushed before the children are visited and popped after, so the guard covers the
            // current path from the top call.
            circularSafety.Push(child);

            string returnString = "[" + child.Cubby.GetPath() + "]";

            //Do the tabbing for this layer.
            string tabString = "\t"; //default gets 1 tab in.
            // Children of a node at depth tabIndex get tabIndex+1 tabs. For example, [A] holding
            // [B] holding [C] gives "[A]\r\n\t[B]\r\n\t\t[C]".
            for (var j = 0; j < tabIndex; j++) //tabIndex is whatever called into this function
            {
                tabString += "\t";
            }
            //Then get the children
            foreach (CubbyViewModel childVm in child.Children.OfType<CubbyViewModel>())
            {
                //Do the recursion with the tabIndex plus 1, to go one level deep.
                string childString = GetChildrenHierarchyFromCubbyVm(childVm, tabIndex + 1, circularSafety);
                // Each child subtree, already indented by the recursive call, starts on a new line
                // after this level's tabs.
                returnString += "\r\n" + tabString + childString;
            }

            circularSafety.Pop();
            return returnString;
        }



        /// <summary>
        /// <para>Builds a text listing of the specified cubby's path followed by the paths of all its descendants.</para>
        /// <para>Each deeper level is indented by one more tab.</para>
        /// </summary>
        public static string GetChildrenHierarchy(this Cubby cubby, int tabIndex = 0, RecursionSafety circularSafety = null)
        {
            // Same scheme as the view-model version: a shared recursion guard, one tab per depth
            // and CRLF-separated lines.
            if (circularSafety == null)
                circularSafety = new RecursionSafety();

            if (circularSafety.HaveBeenHereBefore(cubby))
                return null;

            circularSafety.Push(cubby);

            // Only the Cubby entries of the cubby's Data children are visited.
            var cubbyChildren = cubby.Data.Children.OfType<Cubby>();

            string returnString = "[" + cubby.GetPath() + "]";
            
            //Do the tabbing for this layer.
            string tabString = "\t"; //default gets 1 tab in.
            for (var j = 0; j < tabIndex; j++) //tabIndex is whatever called into this function
            {
                tabString += "\t";
            }

            //Then get the children
            foreach(var childCubby in cubbyChildren)
            {
                //Do the recursion with the tabIndex plus 1, to go one level deep.
                string childString = GetChildrenHierarchy(childCubby, tabIndex + 1, circularSafety);
                returnString += "\r\n" + tabString + childString;
            }

            circularSafety.Pop();
            return returnString;
        }



        /// <summary>
        /// Returns the first weight toy of the requested type held in this cubby.  Returns
        /// null if the cubby is null or holds no such toy.
        /// </summary>
        public static TWeight GetWeightToy<TWeight>(this Cubby cubby) where TWeight : WeightToy
        {
            // A null cubby returns default, which is null because TWeight is a reference type.
            if (cubby == null)
                return default;

            // Scans the children in order and returns the first whose toy is a TWeight, or null if
            // none is.
            return (from c in cubby.GetChildren()
                    let toy = c.GetToy()
                    where toy != null
                    where toy is TWeight
                    select toy as TWeight).FirstOrDefault();
        }
        
        public static IGeometryConstructionBehaviorViewModel GetConstructionBehaviorViewModel(this GeometryConstruction c, IFacade facade)
        {
            // Gives null when the view model is missing or is not a
            // GeometryConstructionToyViewModel.
            return (c.GetViewModel(facade) as GeometryConstructionToyViewModel)?.ConstructionBehaviorViewModel;
        }
        
        /// <summary>
        /// Returns a settings view model with data matching this construction.
        /// Will return null if we can't get a viewmodel for the construction.
        /// </summary>
        public static IConstructionBehaviorSettingsViewModel GetConstructionBehaviorSettingsViewModel(this Construction c, IFacade facade)
        {
            // The settings come from the behavior view model of the construction's
            // GeometryConstructionToyViewModel; another view model type gives null.
            return (c.GetViewModel(facade) as GeometryConstructionToyViewModel)?.ConstructionBehaviorViewModel.Settings;
        }
                       
        /// <summary>
        /// Returns a settings view model with data matching this construction.
        /// Will return null if we can't get a viewmodel for the construction.
        /// </summary>
        public static IGeometryBehaviorSettingsViewModel GetConstructionBehaviorSettingsViewModel(this GeometryConstruction c, IFacade facade)
        {
            return (c.GetViewModel(facade) as GeometryConstructionToyViewModel)?.ConstructionBehaviorViewModel.Settings;
        }


        /// <summary>
        /// Returns the first Construction in the alignment's actual input bucket, drill containers
        /// included; null when there is no bucket or no construction.
        /// </summary>
        public static Construction GetFrameConstruction(this Alignment alignment)
        {
            var inputBucket =  alignment.GetActualInputBucket(false);
            if(inputBucket == null)
                return null;

            return inputBucket.GetSpecificChildToysAndDrillContainers<Construction>().FirstOrDefault();
        }

        public static InputBucket GetPrimaryBucket(this Construction construction)
        {
            // Reads the primary-or-coordinate-system slot of the input bucket; a missing bucket,
            // slot or non-InputBucket toy gives null.
            return construction.GetInputBucket()?.GetPrescribedChild((int)PrescribedChild.PrimaryBucketOrCoordinateSystemContainer)?.GetToy() as InputBucket;
        }

        public static InputBucket GetSecondaryBucket(this Construction construction)
        {
            // Same lookup for the secondary slot of a composite.
            return construction.GetInputBucket()?.GetPrescribedChild((int)PrescribedChild.SecondaryBucketInComposite)?.GetToy() as InputBucket;
        }

        public static InputBucket GetOriginBucket(this Construction construction)
        {
            // Same lookup for the origin slot of a composite.
            return construction.GetInputBucket()?.GetPrescribedChild((int)PrescribedChild.OriginBucketInComposite)?.GetToy() as InputBucket;
        }
    }
}
