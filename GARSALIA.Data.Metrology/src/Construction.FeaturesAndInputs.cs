/*
 * Manages the construction's prescribed child cubbies, each found by a NoSaveConstants holder ID:
 * nominal, filter geometry, input bucket, computed nominal, the fit and nominal-to-actual vector
 * groups, and the extraction cloud. Getters read the toy in that holder and cast it, giving null
 * when the holder is missing or holds another type. Setters fetch or create the holder, swap in
 * the new toy and let the building rename it and, for some holders, report the change. A null
 * argument to a setter removes the holder instead. The "OrAdd" methods keep an existing toy of
 * exactly the expected runtime type, or install a fresh named one. The rest of the members count
 * inputs, measure proximity and guidance, and forward residuals and criteria to Behavior.
 */
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Fitting.Geometry;
using GARSALIA.CADAlignment;
using GARSALIA.GDT;

using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Fitting;

namespace GARSALIA.Data.Metrology
{
    public partial class Construction
    {
        #region Nominal

        public PhysicalToy GetNominal()
        {
            // Null when the holder is missing or its toy is not a PhysicalToy.
            return GetPrescribedChildsToy(NoSaveConstants.HolderIDNominal) as PhysicalToy;
        }

        public Cubby GetNominalCubby()
        {
            return GetPrescribedChild(NoSaveConstants.HolderIDNominal);
        }

        public PhysicalToy MakeNewNominal()
        {
            // Builds a new, unattached toy from the effective behavior, which is the selected one
            // when Behavior is an AutoFeatureBehavior; null if there is no behavior or the toy is
            // not physical.
            return GetActualBehavior()?.MakeToy() as PhysicalToy;
        }

        public Cubby SetNominal(PhysicalToy nominal)
        {
            // The holder is fetched or created before the null check, so a null return from this
            // call also means the holder could not be made.
            var nominalCubby = GetPrescribedChildOrAdd(NoSaveConstants.HolderIDNominal);
            if (nominalCubby == null)
            {
                return null;
            }

            if (nominal == null)
            {
                // A null nominal clears the slot by removing the whole nominal cubby, and the
                // method then returns null.
                RemoveNominal();
                return null;
            }

            nominalCubby.ReplaceToyKeepingExistingHolders(nominal);
            // Runs only when the construction sits in a building; unlike SetFilterGeometry, no
            // OnThingChanged notification follows.
            GetBuilding()?.RenameToyAugmentIfNeeded(nominal, nominal.Name);

            return nominalCubby;
        }

        public bool RemoveNominal(bool onThingChanged = true)
        {
            // Returns false only when there is no nominal holder; without a building it still
            // returns true although nothing is removed.
            var cubby = GetPrescribedChild(NoSaveConstants.HolderIDNominal);
            if (cubby == null)
            {
                return false;
            }

            GetBuilding()?.RemoveCubby(cubby, onThingChanged);

            return true;
        }
        #endregion Nominal
        #region Filter Geometry
        public PhysicalToy GetFilterGeometryOrNominal()
        {
            // A filter geometry, when present, takes priority over the nominal.
            return GetFilterGeometry() ?? GetNominal();
        }

        public PhysicalToy GetFilterGeometry()
        {
            return GetPrescribedChildsToy(NoSaveConstants.HolderIDFilterGeometry) as PhysicalToy;
        }

        public Cubby SetFilterGeometry(PhysicalToy filterGeom)
        {
            // Follows the SetNominal pattern: create or fetch the holder, remove it on null,
            // otherwise replace the toy and rename it.
            var filtGeomCubby = GetPrescribedChildOrAdd(NoSaveConstants.HolderIDFilterGeometry);
            if (filtGeomCubby == null)
            {
                return null;
            }

            if (filterGeom == null)
            {
                RemoveFilterGeometry();
                return null;
            }

            filtGeomCubby.ReplaceToyKeepingExistingHolders(filterGeom);

            var building = GetBuilding();
            building?.RenameToyAugmentIfNeeded(filterGeom, filterGeom.Name);
            // Notifies the building about the holder after the rename, so listeners see the final
            // name.
            building?.OnThingChanged(filtGeomCubby);

            return filtGeomCubby;
        }

        public bool RemoveFilterGeometry()
        {
            var cubby = GetPrescribedChild(NoSaveConstants.HolderIDFilterGeometry);
            if (cubby == null)
            {
                return false;
            }
            // Uses RemoveCubby's default notification behaviour, whereas RemoveNominal lets the
            // caller choose.
            GetBuilding()?.RemoveCubby(cubby);

            return true;
        }
        #endregion Filter Geometry
        #region Inputs

        public CubbyToyPair GetSingleInputPlane()
        {
            // Scans only the input bucket's direct children for cubbies whose toy is a PlaneToy.
            var inputBucket = GetInputBucket();
            if (inputBucket == null)
            {
                return null;
            }

            var planeInputList = new List<CubbyToyPair>();

            foreach (var thing in inputBucket.GetChildren())
            {
                if (thing is Cubby cub)
                {
                    if (cub.GetToy() is PlaneToy pToy)
                    {
                        planeInputList.Add(new CubbyToyPair
                        {
                            cubby = cub,
                            toy = pToy
                        });
                    }
                }
            }

            // A plane counts only when it is the sole one. For example, a bucket with one plane
            // and two points yields that plane, but two planes or none yield null.
            if ((planeInputList?.Count ?? 0) != 1)
                return null;

            return planeInputList[0];
        }

        public PlaneToy GetSingleInputPlaneToy()
        {
            // Null when there is not exactly one input plane.
            return GetSingleInputPlane()?.toy as PlaneToy;
        }

        public Cubby SetSingleInputPlane(PlaneToy inputPlane)
        {
            // A null plane removes the current single plane, if any, and returns null.
            if (inputPlane == null)
            {
                RemoveSingleInputPlane();
                return null;
            }

            var inputBucket = GetInputBucketOrAdd();

            // When exactly one plane exists, its cubby is reused and only the toy is swapped, so
            // references to the cubby stay valid. With zero or several planes, a new cubby with id
            // 0 is added.
            var curPlanePair = GetSingleInputPlane();
            Cubby cubby;
            if (curPlanePair == null)
            {
                cubby = new Cubby(inputPlane, 0);
                inputBucket.AddChildAugmentToyNameIfNeeded(cubby);
            }
            else
            {
                cubby = curPlanePair.cubby;
                cubby.DetachToy();
                cubby.AttachToy(inputPlane);
            }

            // Notifies the building for both the reused and the new cubby.
            GetBuilding()?.OnThingChanged(cubby);

            return cubby;
        }

        public bool RemoveSingleInputPlane()
        {
            // Returns false when there is no single plane or no building; otherwise removes the
            // plane's whole cubby.
            var curPlanePair = GetSingleInputPlane();
            if (curPlanePair == null)
            {
                return false;
            }
            var bldg = GetBuilding();
            if (bldg == null)
            {
                return false;
            }
            bldg.RemoveCubby(curPlanePair.cubby);

            return true;
        }
        #endregion Inputs

        #region Computed Nominal

        public PhysicalToy GetComputedNominal()
        {
            return GetPrescribedChildsToy(NoSaveConstants.HolderIDComputedNominal) as PhysicalToy;
        }

        /// <summary>
        /// Sets the Computed Nominal
        /// </summary>
        /// <param name="computedNominal">The Computed Nominal to add</param>
        /// <param name="setCurrentToyIfSameType">True if the current
        /// Computed Nominal should just have its properties updated
        /// if they're the same Type.</param>
        public Cubby SetComputedNominal(PhysicalToy computedNominal, bool setCurrentToyIfSameType = true)
        {
            // computedNominal must not be null. It is renamed to the construction name plus the
            // computed-nominal suffix before the holder is fetched, so the caller's object is
            // renamed even when null is returned.
            computedNominal.Name = Name + " " + Strings.Computed_Nominal;

            var cCubby = GetPrescribedChildOrAdd(NoSaveConstants.HolderIDComputedNominal);
            if (cCubby == null)
            {
                return null;
            }

            var nom = cCubby.GetToy() as PhysicalToy;
            // When the flag is set and the stored toy has exactly the same runtime type, only its
            // physical properties are copied, so the existing toy object and references to it
            // survive. A missing stored toy gives a null type and falls through to replacement.
            if (setCurrentToyIfSameType && nom?.GetType() == computedNominal.GetType())
            {
                nom.SetPhysicalProperties(computedNominal);
            }
            else
            {
                cCubby.ReplaceToyKeepingExistingHolders(computedNominal);

                // Here GetBuilding is null-checked, like the other setters.
                GetBuilding()?.RenameToyAugmentIfNeeded(computedNominal, computedNominal.Name);
            }

            // Logged on both paths, after the update or the replacement.
            logger.Info("Set Computed nominal for " + Name);

            return cCubby;
        }

        public void DeleteComputedNominal()
        {
            var toy = GetComputedNominal();

            if (toy != null)
            {
                // Removes only the toy, through the building, and leaves the holder cubby in
                // place.
                GetBuilding()?.RemoveToy(toy);
            }

        }
        #endregion Computed Nominal
        #region Vector Groups
        public PhysicalToy GetNominalOrComputedNominal()
        {
            // The user-set nominal takes priority; the computed nominal is the fallback.
            var nom = GetNominal();
            if (nom != null)
                return nom;

            return GetComputedNominal();
        }

        public void OnMakeVectorGroupOptionChanged()
        {
            // Keeps the fit vector group in step with the setting: it is created when the setting
            // is on and deleted when it is off.
            if (Behavior.Settings.MakeVectorGroupForFit)
                GetVectorGroupOrAdd();
            else
                DeleteVectorGroup();
        }

        public VectorGroupToy GetVectorGroup()
        {
            return GetPrescribedChildsToy(NoSaveConstants.HolderID_FitVectors) as VectorGroupToy;
        }

        public VectorGroupToy GetVectorGroupOrAdd()
        {
            var fitVectorHolder = GetPrescribedChildOrAdd(NoSaveConstants.HolderID_FitVectors);
            if (fitVectorHolder == null)
            {
                return null;
            }

            // The new toy serves first as a type probe and is installed only when the holder has
            // no VectorGroupToy of exactly this type (a subclass does not match).
            var vectorGroupToy = new VectorGroupToy();

            if (fitVectorHolder.GetToy() != null &&
                fitVectorHolder.GetToy().GetType() == vectorGroupToy.GetType())
            {
                return fitVectorHolder.GetToy() as VectorGroupToy;
            }

            vectorGroupToy.Name = Name + Strings._Vectors;
            fitVectorHolder.ReplaceToyKeepingExistingHolders(vectorGroupToy);

            return vectorGroupToy;
        }

        public void MakeVectorGroupForFitToPointsIfNeeded(List<PointToy> measuredPoints, IProjectionTarget projTarget)
        {
            // Does nothing unless the behavior settings ask for a fit vector group.
            if (!Behavior.Settings.MakeVectorGroupForFit)
                return;

            logger.Debug("Making vector group for " + Name);

            var vectors = new List<VectorGroupItem>();

            var bundle = new ProjectionBundle(new List<IProjectionTarget> { projTarget });
            // Each measured point's NVector is both the projection query and, below, the probe
            // centre.
            var targetVectors = measuredPoints.Select(measuredPoint => measuredPoint.GetNVector()).ToList();
            // All points are projected in one call against a bundle that holds only projTarget.
            // The loop pairs results with points by index, so the results are taken to be in input
            // order, one per point.
            var pnts = bundle.ProjectPoints(targetVectors);

            for (int i = 0; i < measuredPoints.Count; i++)
            {
                var pnt = pnts[i];
                var measuredPoint = measuredPoints[i];
                var targetVector = targetVectors[i];
                // Points that did not project or are null are skipped, so the group can hold fewer
                // items than there are points.
                if (pnt != null && measuredPoint != null)
                {
                    var input = new ProbeOffsetCompensationInput
                    {
                        probeCenter = targetVector,
                        projectionResults = pnt,
                        probeOffset = measuredPoint.GetTargetOffset()
                    };
                    // Corrects the projection for the measured point's own target offset before
                    // building the vector item.
                    var result = ProbeOffsetHelper.CompensateForProbe(input);

                    var vector = new VectorGroupItem(input, result)
                    {
                        SourceEntity = (pnt as ProjectionBundleProjectionResult)?.itemProjectedTo
                    };

                    vectors.Add(vector);
                }
            }

            // Hands the collected items to the group, which is created if missing; when every
            // point is skipped, an empty list is passed.
            GetVectorGroupOrAdd().SetVectors(vectors);
        }

        public void MakeVectorGroupForFitToPointsIfNeeded(List<FitPoint> fitPoints)
        {
            if (!Behavior.Settings.MakeVectorGroupForFit)
                return;

            logger.Debug("Making vector group for " + Name + " using FitPoint list");

            var vectors = new List<VectorGroupItem>();

            // No projection happens here: the probe compensation input and result already stored
            // on each fit point are reused. Points missing either one are skipped.
            foreach (var fitPoint in fitPoints)
            {
                if (fitPoint.probeCompInput != null && fitPoint.probeCompResult != null)
                {
                    var vector = new VectorGroupItem(fitPoint.probeCompInput, fitPoint.probeCompResult)
                    {
                        SourceEntity = fitPoint.sourceEntity
                    };

                    vectors.Add(vector);
                }
            }

            GetVectorGroupOrAdd().SetVectors(vectors);
        }

        public void DeleteVectorGroup()
        {
            var d = GetVectorGroup();
            if (d == null)
                return;

            // Removes only the toy through the building; the holder cubby stays.
            GetBuilding()?.RemoveToy(d);

            logger.Debug("removed vector group for " + Name);
        }
        #endregion
        #region Nominal to Actual Vectors

        public VectorGroupToy GetVectorGroupResult1()
        {
            return GetPrescribedChildsToy(NoSaveConstants.HolderID_NominalToActualVectors_1) as VectorGroupToy;
        }

        public VectorGroupToy GetVectorGroupResult1OrAdd()
        {
            // Same get-or-replace pattern as GetVectorGroupOrAdd, but in the first
            // nominal-to-actual holder, with the same name suffix.
            var fitVectorHolder = GetPrescribedChildOrAdd(NoSaveConstants.HolderID_NominalToActualVectors_1);
            if (fitVectorHolder == null)
            {
                return null;
            }

            var vectorGroupToy = new VectorGroupToy();

            if (fitVectorHolder.GetToy() != null &&
                fitVectorHolder.GetToy().GetType() == vectorGroupToy.GetType())
            {
                return fitVectorHolder.GetToy() as VectorGroupToy;
            }

            vectorGroupToy.Name = Name + Strings._Vectors;
            fitVectorHolder.ReplaceToyKeepingExistingHolders(vectorGroupToy);

            return vectorGroupToy;
        }

        public void DeleteVectorGroupResult1()
        {
            var d = GetVectorGroupResult1();
            if (d == null)
                return;

            GetBuilding()?.RemoveToy(d);
        }
        #region Result 2
        public VectorGroupToy GetVectorGroupResult2()
        {
            return GetPrescribedChildsToy(NoSaveConstants.HolderID_NominalToActualVectors_2) as VectorGroupToy;
        }

        public VectorGroupToy GetVectorGroupResult2OrAdd()
        {
            // Same pattern for the second nominal-to-actual holder.
            var fitVectorHolder = GetPrescribedChildOrAdd(NoSaveConstants.HolderID_NominalToActualVectors_2);
            if (fitVectorHolder == null)
            {
                return null;
            }

            var vectorGroupToy = new VectorGroupToy();

            if (fitVectorHolder.GetToy() != null &&
                fitVectorHolder.GetToy().GetType() == vectorGroupToy.GetType())
            {
                return fitVectorHolder.GetToy() as VectorGroupToy;
            }

            vectorGroupToy.Name = Name + Strings._Vectors;
            fitVectorHolder.ReplaceToyKeepingExistingHolders(vectorGroupToy);

            return vectorGroupToy;
        }

        public void DeleteVectorGroupResult2()
        {
            var d = GetVectorGroupResult2();
            if (d == null)
                return;

            GetBuilding()?.RemoveToy(d);
        }
        #endregion
        #endregion Nominal to Actual Vectors
        #region Extraction Cloud
        public static IEnumerable<CloudToy> PickCloudsForExtraction(List<Toy> inputToys)
        {
            // Delegates to InputBucket.GetCloudsForAnalysis with its flag set to false; the method
            // is static and needs no construction.
            return InputBucket.GetCloudsForAnalysis(inputToys, false);
        }

        public CloudToy GetFeatureExtractionCloud()
        {
            return GetPrescribedChildsToy(NoSaveConstants.HolderIDFeatureExtractionCloud) as CloudToy;
        }

        public CloudToy GetFeatureExtractionCloudOrAdd()
        {
            var holder = GetPrescribedChildOrAdd(NoSaveConstants.HolderIDFeatureExtractionCloud);
            if (holder == null)
            {
                return null;
            }

            // Probe toy used for exact type comparison, as in GetVectorGroupOrAdd; it is installed
            // only when the holder lacks a CloudToy.
            var ctoy = new CloudToy();

            if (holder.GetToy() != null &&
                holder.GetToy().GetType() == ctoy.GetType())
            {
                return holder.GetToy() as CloudToy;
            }

            ctoy.Name = Name + " " + Strings.Extraction_Cloud;
            holder.ReplaceToyKeepingExistingHolders(ctoy);

            return ctoy;
        }

        public void DeleteFeatureExtractionCloud()
        {
            var d = GetFeatureExtractionCloud();
            if (d == null)
                return;

            GetBuilding()?.RemoveToy(d);
        }
        #endregion Extraction Cloud

        #region IInputtingFeature

        public MetrologyBuildingToy GetMeasurementTarget()
        {
            // Creates the input bucket if it is missing, so measurement always has a place to go.
            return GetInputBucketOrAdd();
        }

        /// <summary>
        /// Defaults to true; derived constructions may override this.
        /// </summary>
        public virtual bool CanUseTargets => true;

        public virtual bool CanUseClouds => true;

        public virtual bool SinglePointMeasurement
        {
            get { return Behavior.SinglePointMeasurement; }
        }

        /// <summary>
        /// Clouds take priority over targets. For example, clouds of 1000 and 500 points plus 3
        /// targets give 1500, and with no clouds the 3 TargetToys are counted. A missing bucket
        /// gives 0.
        /// </summary>
        public int GetMeasurementCount()
        {
            // Try to get point count
            var ib = GetInputBucket();
            if (ib == null)
            {
                return 0;
            }

            var usableInputs = ib.GetChildToysAndDrillContainers();

            var clouds = PickCloudsForExtraction(usableInputs).ToList();
            if (clouds.Any())
            {
                ulong count = 0;
                foreach (var cloud in clouds)
                {
                    count += cloud.ComputePointCount();
                }
                // The point counts are summed as ulong and then cast to int for the return value.
                return (int)count;
            }

            var pts = usableInputs.GetSpecificToys<TargetToy>();
            // A null result from GetSpecificToys counts as zero.
            return (pts?.Count ?? 0);
        }

        public bool IsSolidEnoughToConsiderAutoJump()
        {
            // Needs an actual physical toy that has geometry and is marked Valid.
            var actualPhysToy = GetActualPhysicalToy();
            var geometry = actualPhysToy?.GetGeometry();

            if (geometry == null)
                return false;

            if (!actualPhysToy.Valid)
                return false;

            var ib = GetInputBucket();
            if (ib == null)
                return false;

            // This check counts PointToy children and drill containers, not the TargetToys counted
            // by GetMeasurementCount.
            var pts = ib.GetSpecificChildToysAndDrillContainers<PointToy>();
            if (pts.Count < 1)
                return false;

            // The fit type is chosen from the actual geometry; no fit type means no auto-jump.
            var fitBehavior = GeometryFit.MakeProperFitType(geometry);
            if (fitBehavior == null) return false;

            int numNeeded = fitBehavior.GetRequiredPointCount();
            // Requires one point more than the fit minimum. For example, a fit requiring 3 points
            // passes only with 4 or more PointToys.
            numNeeded++;

            if (pts.Count < numNeeded)
                return false;

            return true;
        }

        #endregion

        #region Proximity

        public bool GetProximityToMeasuredFeature(NVector testPt, TargetOffsets offset, out double signedProximity)
        {
            // signedProximity stays 0 on every false return.
            signedProximity = 0;
            var actual = GetActualPhysicalToy();
            if (actual == null)
                return false;

            var actGeom = actual.GetGeometry();
            if (actGeom == null)
                return false;

            var ptCheck = new NVector(testPt);
            var plane = GetSingleInputPlaneToy();
            // When the construction has exactly one valid input plane, the test point is first
            // projected onto that bounded plane.
            if (plane?.Valid == true)
            {
                ptCheck = plane.BoundedPlaneGeom.ProjectPointToPlane(ptCheck);
            }
            // The actual toy picks which of the given offsets applies to it before the signed
            // distance is measured.
            var actOffset = actual.GetAppropriateOffset(offset);
            return actGeom.ProjectPointToPrimitiveAndGetSignedDistance(ptCheck, actOffset, out signedProximity);
        }

        public double? GetProximityToNominalFeature(TargetToy tgt)
        {
            var nom = GetNominal();

            // Null both when there is no nominal (through the ?.) and when the nominal is invalid.
            if (nom?.Valid == false)
                return null;

            return nom?.GetProximityToFeature(tgt);
        }
        #endregion

        #region Guidance

        public Ray GetGuidanceVectorToNominalOrComputedNominal(TargetToy tgt)
        {
            var nom = GetNominalOrComputedNominal();
            // Uses the nominal when present, otherwise the computed nominal; returns null if that
            // toy is missing or invalid.
            if (nom == null || !nom.Valid)
                return null;

            return nom.GetGuidanceVectorToNominal(tgt);
        }
        #endregion Guidance

        public double[] GetEResiduals(IResidualsWeights weights)
        {
            return Behavior.GetEResiduals(this, weights);
        }

        public Tuple<double[], double[]> GetLinearAndAngularErrors()
        {
            return Behavior.GetLinearAndAngularErrors(this);
        }

        public void PostDeserialize()
        {
            // Sets the back-link on the backing field directly, bypassing the Behavior setter,
            // before the behavior runs its own hook. The link is therefore in place when that hook
            // runs.
            behavior.parentConstruction = this;
            (Behavior as IPostDeserialize)?.PostDeserialize();
        }

        #region ITolerancedCriteriaSet

        public ToleranceSet CriteriaTolerances
        {
            // The tolerances live on the behavior, so replacing Behavior also replaces them.
            get { return Behavior.CriteriaTolerances; }
            set { Behavior.CriteriaTolerances = value; }
        }

        public NominalOverrideSet CriteriaNominalOverrides
        {
            get { return Behavior.CriteriaNominalOverrides; }
            set { Behavior.CriteriaNominalOverrides = value; }
        }

        public CriteriaSet GetCriteriaSetInFrame(NTransform frameOfRef)
        {
            var criteria = Behavior.GetCriteriaSetInFrame(frameOfRef);
            // The nominal overrides are applied to the criteria each time they are fetched; a null
            // criteria set is returned without overrides.
            criteria?.ApplyNominalOverrides(Behavior.CriteriaNominalOverrides);
            return criteria;
        }

        public ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance,
            double featureFitTolerance)
        {
            return Behavior.GenerateDefaultToleranceSet(lengthTolerance, angleTolerance, featureFitTolerance);
        }
        #endregion ITolerancedCriteriaSet

        #region Callout
        public List<CalloutToy> GetMyCallouts()
        {
            // The list holds at most one callout, and is empty when there is none.
            var toReturn = new List<CalloutToy>();

            var c = GetCallout();
            if (c != null)
                toReturn.Add(c);

            return toReturn;
        }
        #endregion
    }
}
