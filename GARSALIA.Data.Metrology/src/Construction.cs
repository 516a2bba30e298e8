/*
 * Defines a measured feature: a building toy whose actual result is computed by a pluggable
 * ConstructionBehavior from the input bucket child. Compute first clears the previous results and
 * validity, then asks the behavior to build. It then marks the actual toy valid or invalid and
 * tidies the fit vector group. After an instrument moves, ComputeByOnlyTransformingIfPossible can
 * move the existing outputs by the instrument's delta instead of recomputing. MakePrescribedChild
 * decides which toy, if any, each holder ID starts with.
 */
using GARSALIA.CADAlignment;
using GARSALIA.Core;
using GARSALIA.Fitting;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public partial class Construction : MetrologyBuildingToy, IComputableTransformable, IComputable, IDirtManagement,
        IMeasurementTarget, IResiduals, IPostDeserialize, ITolerancedCriteriaSet,
        IResidualsLinearAndAngular, ICalloutTarget
    {
        /// <summary>
        /// One logger shared by all constructions.
        /// </summary>
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Construction");

        #region Parent
        public override string DescriptiveName => Strings.Feature;

        #endregion

        #region Construction Behavior

        /// <summary>
        /// Type (of AlignPoint, AlignPatch, FitPoint, FitPatch, etc)
        /// </summary>
        private ConstructionBehavior behavior;
        public ConstructionBehavior Behavior
        {
            // The value must not be null, because the setter writes the behavior's back-link to
            // this construction.
            set
            {
                behavior = value;
                behavior.parentConstruction = this;
            }
            get { return behavior; }
        }

        public Construction(ConstructionBehavior behavior)
        {
            this.Behavior = behavior;
        }

        public Construction(Construction source)
        {
            // Shares the source's behavior instance rather than making a new one.
            Set(source);
        }

        void Set(Construction source)
        {
            Name = source.Name;
            // Going through the setter repoints the shared behavior's parentConstruction to this
            // copy instead of the source.
            Behavior = source.Behavior;
            LastFitResults = source.LastFitResults;
            LastErrorSet = source.LastErrorSet;
            Dirty = source.Dirty;
            ComputationValid = source.ComputationValid;
            // ReasonComputationIsInvalid and the child cubbies are not copied by Set.
            SoleInputInstrument = source.SoleInputInstrument;
        }

        private FitResults lastFitResults;
        /// <summary>
        /// Cleared at the start of every Compute.
        /// </summary>
        public FitResults LastFitResults
        {
            get { return lastFitResults; }
            set { lastFitResults = value; }
        }

        private ErrorSet lastErrorSet;
        public ErrorSet LastErrorSet
        {
            get { return lastErrorSet; }
            set { lastErrorSet = value; }
        }

        public bool HasSingleInputBucket()
        {
            return Behavior.HasSingleInputBucket();
        }

        /// <summary>
        /// Used to set "Allowed" property for child cubbies
        /// </summary>
        public List<int> GetPrescribedInputs()
        {
            // A new list each call, holding the three input holder IDs.
            return new List<int>
            {
                NoSaveConstants.HolderIDInputBucket,
                NoSaveConstants.HolderIDNominal,
                NoSaveConstants.HolderIDFilterGeometry
            };
        }

        /// <summary>
        /// Used to set "IsPrescribedChild" property for child cubbies
        /// </summary>
        public List<int> GetPrescribedOutputs()
        {
            // The six output holder IDs, including both nominal-to-actual vector groups.
            return new List<int>
            {
                NoSaveConstants.HolderIDActualObject,
                NoSaveConstants.HolderIDComputedNominal,
                NoSaveConstants.HolderID_FitVectors,
                NoSaveConstants.HolderIDFeatureExtractionCloud,
                NoSaveConstants.HolderID_NominalToActualVectors_1,
                NoSaveConstants.HolderID_NominalToActualVectors_2
            };
        }

        #endregion
        #region IComputable

        private bool dirty;
        /// <summary>
        /// Compute never changes this flag; Set copies it.
        /// </summary>
        public bool Dirty
        {
            set { dirty = value; }
            get { return dirty; }
        }

        private bool computationValid;
        /// <summary>
        /// Cleared at the start of Compute, then set from BuildIt and mirrored onto the actual
        /// toy's Valid flag.
        /// </summary>
        public bool ComputationValid
        {
            set { computationValid = value; }
            get { return computationValid; }
        }

        private string reasonComputationIsInvalid;
        public string ReasonComputationIsInvalid
        {
            set { reasonComputationIsInvalid = value; }
            get { return reasonComputationIsInvalid; }
        }

        /// <summary>
        /// Makes the construction from the input bucket
        /// </summary>
        public virtual bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {
            // Previous results are reset before any check, so even the early return for a missing
            // behavior leaves cleared state.
            ComputationValid = false;
            ReasonComputationIsInvalid = null;
            LastFitResults = null;
            LastErrorSet = null;
            SoleInputInstrument = null;

            if (Behavior == null)
                return false;

            var input = GetInputBucket();
            // Without an input bucket, ComputationValid stays false, yet the actual toy is still
            // created below and marked invalid.
            if (input != null)
                ComputationValid = Behavior.BuildIt(input, this, spawnedChanges);

            // May replace the actual toy when its type differs from what the behavior makes now.
            var actual = GetActualPhysicalToyOrAdd();
            if (actual != null)
                actual.Valid = ComputationValid;

            if (Behavior.Settings.MakeVectorGroupForFit)
            {
                // With the setting on, the group is cleared only when an actual toy exists and is
                // invalid; a null actual leaves the group alone.
                if (actual?.Valid == false)
                    GetVectorGroup()?.Clear();
            }
            else
                DeleteVectorGroup();

            // Returns true even when the build failed; success is read from ComputationValid, and
            // false means only that there was no behavior.
            return true;
        }
        #endregion
        #region Transforming

        /// <summary>
        /// Computing or transforming actual, relies on isActual and spawned change
        /// </summary>
        public virtual List<Thing> ComputeByOnlyTransformingIfPossible(SpawnedChange spawn, IList<SpawnedChange> additionalSpawnedChanges)
        {
            // Handles only instrument-transform changes whose changed toy is an Instrument; any
            // other change returns null.
            if ((spawn as SpawnedChangeInstrumentTransform)?.changedToy is Instrument instr)
            {
                // Moving is allowed only when every input came from this one instrument; a null
                // SoleInputInstrument never matches a real instrument.
                if (instr != SoleInputInstrument)
                {
                    logger.Warn("Can't transform " + Name + " because sole instrument isn't a match");
                    return null;
                }

                // A computed nominal blocks the transform, and null is returned.
                if (GetComputedNominal() != null)
                {
                    logger.Warn("Can't transform " + Name + " because it has a Computed Nominal!");
                    return null;
                }

                var thingsChanged = new List<Thing>();

                if (GetActualPhysicalToy() is PhysicalToy ptoy)
                {
                    // The actual and the filter geometry are marked valid and listed only when
                    // TransformToy reports success.
                    if (ptoy.TransformToy(((SpawnedChangeInstrumentTransform)spawn).instrumentTransformDeltaInWorld))
                    {
                        ptoy.Valid = true;
                        thingsChanged.Add(ptoy);
                    }
                }

                if (GetFilterGeometry() is PhysicalToy filtGeomer)
                {
                    if (filtGeomer.TransformToy(((SpawnedChangeInstrumentTransform)spawn).instrumentTransformDeltaInWorld))
                    {
                        filtGeomer.Valid = true;
                        thingsChanged.Add(filtGeomer);
                    }
                }

                if (GetVectorGroup() is VectorGroupToy vgroup)
                {
                    // The vector group and extraction cloud are marked valid and listed whatever
                    // TransformToy returns.
                    vgroup.TransformToy(((SpawnedChangeInstrumentTransform)spawn).instrumentTransformDeltaInWorld);
                    vgroup.Valid = true;
                    thingsChanged.Add(vgroup);
                }

                if (GetFeatureExtractionCloud() is CloudToy cloudToy)
                {
                    cloudToy.TransformToy(((SpawnedChangeInstrumentTransform)spawn).instrumentTransformDeltaInWorld);
                    cloudToy.Valid = true;
                    thingsChanged.Add(cloudToy);
                }

                // The construction adds itself only when some child changed; otherwise an empty,
                // non-null list is returned.
                if (thingsChanged.Any())
                    thingsChanged.Add(this);

                return thingsChanged;

            }

            return null;
        }

        #endregion
        #region InputToys

        /// <summary>
        /// Instruemnt input point cloud was taken from, if only one instrument 
        /// was used to take these points
        /// </summary>
        private Instrument soleInputInstrument;
        /// <summary>
        /// Reset to null at the start of Compute and copied by Set;
        /// ComputeByOnlyTransformingIfPossible compares it with the moved instrument by reference.
        /// </summary>
        public Instrument SoleInputInstrument
        {
            get { return soleInputInstrument; }
            set { soleInputInstrument = value; }
        }
        #endregion
        #region Prescribed Child Cubbies

        public override Cubby MakePrescribedChild(int id)
        {
            Cubby newCubby = null;
            // Input bucket, fit vectors, both nominal-to-actual groups and the extraction cloud
            // start with a fresh named toy. Actual, nominal, computed nominal and filter geometry
            // start empty. Any other ID is left to the base class.
            if (id == NoSaveConstants.HolderIDInputBucket)
            {
                newCubby = new Cubby(new InputBucket { Name = Strings.Input }, id);
                AddChild(newCubby);
            }
            else if (id == NoSaveConstants.HolderID_FitVectors)
            {
                newCubby = new Cubby(new VectorGroupToy { Name = Strings.Fit_Error_Vectors }, id);
                AddChild(newCubby);
            }
            else if (id == NoSaveConstants.HolderID_NominalToActualVectors_1)
            {
                newCubby = new Cubby(new VectorGroupToy { Name = Strings.Nominal_to_Actual_1 }, id);
                AddChild(newCubby);
            }
            else if (id == NoSaveConstants.HolderID_NominalToActualVectors_2)
            {
                newCubby = new Cubby(new VectorGroupToy { Name = Strings.Nominal_to_Actual_2 }, id);
                AddChild(newCubby);
            }
            else if (id == NoSaveConstants.HolderIDActualObject)
            {
                newCubby = new Cubby(id);
                AddChildWithoutToy(newCubby);
            }
            else if (id == NoSaveConstants.HolderIDNominal)
            {
                newCubby = new Cubby(id);
                AddChildWithoutToy(newCubby);
            }
            else if (id == NoSaveConstants.HolderIDComputedNominal)
            {
                newCubby = new Cubby(id);
                AddChildWithoutToy(newCubby);
            }
            else if (id == NoSaveConstants.HolderIDFeatureExtractionCloud)
            {
                newCubby = new Cubby(new CloudToy { Name = Strings.Extraction_Cloud }, id);
                AddChild(newCubby);
            }
            else if (id == NoSaveConstants.HolderIDFilterGeometry)
            {
                newCubby = new Cubby(id);
                AddChildWithoutToy(newCubby);
            }

            if (newCubby == null)
                newCubby = base.MakePrescribedChild(id);

            return newCubby;
        }

        public override void MakeRequiredChildren()
        {
            // Creating the input containers is up to the behavior; nothing happens without one.
            Behavior?.MakeInputContainers(this);
        }

        /// <summary>
        /// The tolerance the behaviour keeps for the tag; an unset one is added when missing, so
        /// every caller shares the stored instance.
        /// </summary>
        public ToleranceDouble GetOrCreateTolerance(Criteria.Type tag)
        {
            // Reads the effective behavior's tolerance set and returns null when there is none. An
            // item is added only when the tag is missing or its Tolerance is null, and the second
            // lookup returns whatever the set holds after SetOrAdd.
            var set = GetActualBehavior()?.CriteriaTolerances;
            if (set == null) return null;
            if (set.Find(tag)?.Tolerance == null) set.SetOrAdd(new ToleranceItem(tag, new ToleranceDouble()));
            return set.Find(tag)?.Tolerance;
        }

        public ConstructionBehavior GetActualBehavior()
        {
            var toReturn = Behavior;
            // Unwraps one AutoFeatureBehavior level to its selected behavior, which may itself be
            // null.
            if (toReturn is AutoFeatureBehavior)
            {
                toReturn = ((AutoFeatureBehavior)toReturn).SelectedBehavior;
            }
            return toReturn;
        }

        public InputBucket GetInputBucket()
        {
            return GetPrescribedChildsToy(NoSaveConstants.HolderIDInputBucket) as InputBucket;
        }

        public InputBucket GetInputBucketOrAdd()
        {
            // Creates the input bucket holder when missing; null if its toy is not an InputBucket.
            return GetPrescribedChildsToyOrAdd(NoSaveConstants.HolderIDInputBucket) as InputBucket;
        }
        public PhysicalToy GetActualPhysicalToy()
        {
            // Null when the actual holder is missing or its toy is not a PhysicalToy.
            return GetActual() as PhysicalToy;
        }

        public MetrologyBuildingToy GetActual()
        {
            return GetPrescribedChildsToy(NoSaveConstants.HolderIDActualObject) as MetrologyBuildingToy;
        }

        public PhysicalToy GetActualPhysicalToyOrAdd()
        {
            return GetActualOrAdd() as PhysicalToy;
        }

        public MetrologyBuildingToy GetActualOrAdd()
        {
            var actualHolder = GetPrescribedChildOrAdd(NoSaveConstants.HolderIDActualObject);
            if (actualHolder == null)
            {
                return null;
            }
            // Behavior must be set, and MakeToy runs on every call even when the existing toy is
            // kept, because its type decides reuse.
            var fit = Behavior.MakeToy();
            if (actualHolder.GetToy() != null && actualHolder.GetToy().GetType() == fit.GetType())
            {
                return actualHolder.GetToy() as MetrologyBuildingToy;
            }
            // A new toy is made only when the behavior's toy type differs from the stored one. For
            // example, after a behavior change to another toy type, the next call installs a
            // renamed fresh toy.
            fit.Name = Name + " " + Strings.Actual;

            actualHolder.ReplaceToyKeepingExistingHolders(fit);

            if (fit is PhysicalToy ptoy)
            {
                // A fresh actual stays invalid until a later Compute or transform marks it valid.
                ptoy.Valid = false;
            }

            return fit;
        }
        #endregion
    }
}
