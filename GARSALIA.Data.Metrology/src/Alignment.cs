/*
 * Alignment keeps its inputs (nominal, actual, guide and relationship buckets, an optional frame
 * of reference and the instrument) as prescribed child cubbies. On Compute it asks its
 * AlignmentBehavior for an adjustment transform, composes that with the instrument's prior
 * transform, and applies it when the behavior asks for that, reporting the move through spawned
 * changes. The resulting transforms and status flags stay on the object, so a later Compute can
 * restore the instrument from them instead of refitting. Error outputs (a vector group and a
 * colored cloud) are created, emptied, invalidated or deleted to follow the behavior's settings
 * and each run's outcome.
 */
using GARSALIA.Core;
using GARSALIA.CADAlignment;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Logging;
using GARSALIA.Optimization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// A thing that contains all of what is needed to make an alignment.
	/// Among other things, it contains a relationship inputs where the user can select
	/// both targets and cad features.  They could be mixed in any order to configure
	/// an alignment based on points that is interesting.
	/// </summary>
	[Serializable]
	public class Alignment : MetrologyBuildingToy, IFreezable, IComputable, IDirtManagement, IMeasurementTarget, IPostDeserialize
	{
		#region preferences
		/// <summary>
		/// Fixed at construction; Compute, RemoveOrEmptyVectorGroupIfNeeded and
		/// OnMakeVectorGroupOptionChanged dereference it directly, so those need a non-null
		/// behavior, while MakeRequiredChildren and PostDeserialize tolerate null.
		/// </summary>
		private readonly AlignmentBehavior behavior;

		public AlignmentBehavior Behavior
		{
			get { return behavior; }
		}
		#endregion preferences

        #region results and pass through



		static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Alignment");



		public Alignment(AlignmentBehavior behavior)
		{
			this.behavior = behavior;
		}

		private bool active;
		public bool Active
		{
			get { return active; }
			set { active = value;}
		}

		/// <summary>
		/// Reads and writes the same flag as Active.
		/// </summary>
		public bool ActivelyComputed
		{
			get { return Active; }
			set { Active = value;}
		}

		private string reasonComputationIsInvalid;
		public string ReasonComputationIsInvalid
		{
			get { return reasonComputationIsInvalid; }
			set { reasonComputationIsInvalid = value; }
		}

		private GARSALIA.Fitting.FitResults lastFitResults;
		public GARSALIA.Fitting.FitResults LastFitResults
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

		private bool lastAlignmentWasApproximate;
		public bool LastAlignmentWasApproximate
		{
			get { return lastAlignmentWasApproximate; }
			set { lastAlignmentWasApproximate = value; }
		}

		private bool lastAlignmentWasReallyRough;
		public bool LastAlignmentWasReallyRough
		{
			get { return lastAlignmentWasReallyRough; }
			set { lastAlignmentWasReallyRough = value; }
		}

		/// <summary>
		/// Reports 1.0 when no adjustment is stored, as before the first successful Compute or
		/// after ClearResults.
		/// </summary>
		public double LastAlignmentScaleFactor
		{
			get { return ((NTransform)LastInstrumentTransformAdjustment)?.GetScale() ?? 1.0; }
		}

		/// <summary>
		/// Consumed by Compute: when set while Active, Compute clears it and reapplies
		/// LastInstrumentTransform instead of running the behavior.
		/// </summary>
		public bool ActivateFromLastResultsWithoutComputing;
		/// <summary>
		/// Holds the full composed instrument transform (adjustment times the previous instrument
		/// transform, normalized), while the adjustment field below holds only the part the
		/// behavior produced.
		/// </summary>
		public NTransform LastInstrumentTransform;
		public NScalingTransform LastInstrumentTransformAdjustment;

		/// <summary>
		/// Reset to false at the start of each Compute and set by the behavior when it fills the
		/// vector group; RemoveOrEmptyVectorGroupIfNeeded reads it to decide whether the group must
		/// be emptied.
		/// </summary>
		[NonSerialized]
		public bool madeAVectorGroup;

        #endregion results and pass through

        #region dependencies, inputs and outputs

        /// <summary>
        /// The five ids name the child cubbies this alignment reads from; MakePrescribedChild knows
        /// how to create each of them.
        /// </summary>
        public virtual List<int> GetPrescribedInputs()
		{
			return new List<int> {
			        def.PrescChildTypeIds.NominalTargets, // nominals
			        def.PrescChildTypeIds.MeasuredTargets, // actuals
			        def.PrescChildTypeIds.Frame, // alt frames
			        def.PrescChildTypeIds.Relationships, // nominal/actual relationships (i.e. groups & features, and other input things.)
			        def.PrescChildTypeIds.GuideTargets // guides
			       };
		}

		public virtual List<int> GetPrescribedOutputs()
		{
			return new List<int> {
			        def.PrescChildTypeIds.VectorGroup, // vectors
			        def.PrescChildTypeIds.ColoredCloud // output cloud for colors and vectors.
			       };
		}
        #endregion dependencies

        #region computation, Active, Dirty

		private bool computationValid;
        public bool ComputationValid
		{
			get { return computationValid; }
			set { computationValid = value; }
		}

		/// <summary>
		/// Computes the alignment (sets instrument transform) if Active is true.
		/// </summary>
		public virtual bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
		{
			// Reset before the lock and before any early return, so a missing instrument or a
			// skipped alignment leaves ComputationValid false and no stale reason.
			ComputationValid = false;
			ReasonComputationIsInvalid = null;
			madeAVectorGroup = false;

            // Serializes Compute calls on the same alignment; the final vector-group cleanup at
            // the end runs after the lock is released.
            lock (this)
            {
                // 1) get transform ready.
                Instrument instrument = GetInstrument();
                if (instrument == null)
                    return false; // can't do alignment without instrument.

                // 1.1) if they want to skip the computation, then do that now.
                if (ActivateFromLastResultsWithoutComputing && Active == true)
                {
                    // Cleared before the null check, so the restore is tried once; if nothing is
                    // stored, Dirty is raised and execution falls through to a normal alignment.
                    ActivateFromLastResultsWithoutComputing = false; // this is just flag for next time if
                    if (LastInstrumentTransform != null)
                    {
                        // restore the instrument transform from the alignment instead of computing it.
                        NScalingTransform currentInstTrans = instrument.InstTrans;
                        // The delta is taken from the instrument transform before the Set below
                        // changes it, and it is what the spawned change reports to listeners.
                        NTransform delta = LastInstrumentTransform * !(instrument.InstTrans);
                        currentInstTrans.Set(LastInstrumentTransform);
                        spawnedChanges.Add(new SpawnedChangeInstrumentTransform(delta.ToScalingTransform(), instrument, this.YieldList<Toy>()));
                        logger.Info(string.Format("RESTORED INSTRUMENT trans = {0}; delta: {1}", currentInstTrans, delta));
                        ComputationValid = true;
                        Dirty = false;
                        return true;
                    }
                    else
                        Dirty = true; // we couldn't do our deed, so we'll have to call back for another shot at it first chance we get.
                }

                // 2) determine the alignment
                NScalingTransform alignmentTransform = new NScalingTransform();
                String resultsStr = "";
                // Snapshot of the pre-alignment pose; the new instrument transform is built as the
                // behavior's adjustment times this copy.
                NScalingTransform backupTransform = instrument.InstTrans.MakeCopy();

                FrameToy currentFrame = GetFrameOfReference();
                // Used only for the log line; a null frame is reported as the world default.
                String frameName = (currentFrame == null ? "Default - WORLD" : currentFrame.Name);
                logger.Info("Alignment - frame of reference: " + frameName);

                // The base behavior returns (null, false); a null transform means no alignment
                // could be determined.
                var results = Behavior.PerformAlignment(this, cancelToken);
                alignmentTransform = results.newTransform;

                // 2.1) if the alignment was skipped, and its not actively to be used, and we're a ready to return at this point.
                if (alignmentTransform == null && Active == false)
                {
                    return true;
                }

                // 3) apply the aligment to the instrument and propagate change events
                if (alignmentTransform != null)
                {
                    // calc newTrans
                    NScalingTransform newTrans = alignmentTransform * backupTransform;
                    // Normalized before being copied, so LastInstrumentTransform and the
                    // instrument both receive the normalized form.
                    newTrans.Normalize();
                    LastInstrumentTransform = newTrans.MakeCopy();
                    LastInstrumentTransformAdjustment = alignmentTransform.MakeCopy();
                    // When the behavior declines the adjustment, the results are still stored and
                    // ComputationValid is true, but the instrument is not moved and no change is
                    // spawned.
                    if (results.shouldAdjustInstrument)
                    {
                        instrument.InstTrans = newTrans.MakeCopy();
                        // Listeners and the spawned change get only the adjustment, not the full
                        // composed transform.
                        instrument.OnInstrumentMoved(alignmentTransform);
                        spawnedChanges.Add(new SpawnedChangeInstrumentTransform(alignmentTransform, instrument, this.YieldList<Toy>()));
                        logger.Info(string.Format("NEW INSTRUMENT trans = {0}; Alignment: {1}", instrument.InstTrans, resultsStr));
                    }
                    ComputationValid = true;
                    instrument.HasBeenAligned = true;
                    // These flags are not reset in Compute, so they reflect whatever was last
                    // recorded; a rough or approximate result leaves the instrument marked as not
                    // aligned.
                    if (lastAlignmentWasReallyRough || lastAlignmentWasApproximate)
                        instrument.HasBeenAligned = false;
                }
                else
                {
                    // no valid transform was determined.
                    ClearResults();
                    RemoveOrEmptyVectorGroupIfNeeded();
                    InvalidateColoredCloud();
                    return false;
                }
            }

            // Reached only after a computed transform; the restore path and the inactive skip
            // return earlier and leave the vector group as it was.
            RemoveOrEmptyVectorGroupIfNeeded();
            return true;
		}

		private void RemoveOrEmptyVectorGroupIfNeeded()
		{
			// With vector output enabled, the group is kept but emptied if the behavior did not
			// fill it this run; with it disabled, the group is deleted.
			if (Behavior.Settings.MakeVectorGroup)
			{
				// ... and no vector group was created to show errors.  Then, this should be empty
				if (!madeAVectorGroup)
					ClearVectorGroup();
			}
			else
			{
				// ... remove the vector group outut if we're not wanting one
				DeleteVectorGroup();
			}
		}

		private bool dirty;
		public bool Dirty
		{
			get { return dirty; }
			set { dirty = value; }
		}

		#endregion computation

		/// <summary>
		/// Leaves LastAlignmentWasReallyRough, Dirty and the instrument itself unchanged.
		/// </summary>
		internal void ClearResults()
		{
			ComputationValid = false;
			LastInstrumentTransform = null;
			LastInstrumentTransformAdjustment = null;
			LastFitResults = null;
			LastErrorSet = null;
			LastAlignmentWasApproximate = false;
		}

		/// <summary>
		/// Each known id gets a fresh cubby added to this alignment; Instrument and Frame get empty
		/// holders added without a toy, and any other id falls through to the base class.
		/// </summary>
		public override Cubby MakePrescribedChild(int id)
		{
			Cubby cubby = null;
			if (id == def.PrescChildTypeIds.NominalTargets)
			{
				// put a new empty drill input bucket in as the nominals
				cubby = new Cubby(new InputBucket() { Name = Strings.Nominal }, id);
				AddChild(cubby);
			}
			else if (id == def.PrescChildTypeIds.MeasuredTargets)
			{
				// put a new empty drill input bucket in as the actuals
				InputBucket bucket = new InputBucket();
				// Feature-point alignments label their measured bucket as features rather than
				// actuals.
				if (Behavior is AlignmentFeaturePoints)
				{
					bucket.Name = Strings.Features;
				}
				else
				{
					bucket.Name = Strings.Actual;
				}
				cubby = new Cubby(bucket, id);
				AddChild(cubby);
			}
			else if (id == def.PrescChildTypeIds.VectorGroup)
			{
				// since alignments tend to have an important output of their error vectors, provide this right away.
				VectorGroupToy vg = new VectorGroupToy() { Name = Strings.Alignment_Error_Vectors };
				cubby = new Cubby(vg, id);
				AddChild(cubby);
			}
			else if (id == def.PrescChildTypeIds.ColoredCloud)
			{
				CloudToy cld = new CloudToy(new CloudDataPoints(true)) { Name = Strings.Error_Cloud };
				cubby = new Cubby(cld, id);
				AddChild(cubby);
			}
			else if (id == def.PrescChildTypeIds.Relationships)
			{
				// put a new empty drill input bucket in as the relationships
				cubby = new Cubby(new InputBucket() { Name = Strings.Relationships }, id);
				AddChild(cubby);
			}
			else if (id == def.PrescChildTypeIds.Instrument)
			{
				// empty holder for the instrument
				cubby = new Cubby(id);
				AddChildWithoutToy(cubby);
			}
			else if (id == def.PrescChildTypeIds.Frame)
			{
				// put the frame of reference
				cubby = new Cubby(id);
				AddChildWithoutToy(cubby);
			}
			else if (id == def.PrescChildTypeIds.GuideTargets)
			{
				// put a new empty drill input bucket in as the guide points
				cubby = new Cubby(new InputBucket() { Name = Strings.Guide_Points }, id);
				AddChild(cubby);
			}

			if (cubby == null)
				cubby = base.MakePrescribedChild(id);

			return cubby;
		}

		/// <summary>
		/// The base behavior adds only the nominal and measured containers; subclasses may add
		/// more.
		/// </summary>
		public override void MakeRequiredChildren()
		{
			Behavior?.MakeInputContainers(this);
		}


        #region instrument and if-needed frame of reference
		/// <summary>
		/// Returns null rather than an empty list when no instrument is attached.
		/// </summary>
		public virtual List<Instrument> GetAffectedInstruments()
		{
			Instrument instrument = GetInstrument();
			if (instrument == null)
				return null;
			
			return instrument.YieldList<Instrument>();
		}

		// instrument
		public void SetInstrument(Instrument instrumentToAlign)
		{
			Cubby cubby = GetPrescribedChildOrAdd(def.PrescChildTypeIds.Instrument);
			cubby.AttachToy(instrumentToAlign);
		}

		public Instrument GetInstrument()
		{
			return GetPrescribedChildsToy(def.PrescChildTypeIds.Instrument) as Instrument;
		}

		public void SetFrameOfReference(FrameToy frameOfRef)
		{
			// Passing null removes the frame cubby, so Compute falls back to the world default.
			if (frameOfRef == null)
			{
				RemoveFrameOfReference();
				return;
			}
				
			Cubby cubby = GetPrescribedChildOrAdd(def.PrescChildTypeIds.Frame);
			cubby.ReplaceToy(frameOfRef);
			// Raised after the replacement so dependents see the new frame.
			cubby.OnThingChanged();
		}

		public FrameToy GetFrameOfReference()
		{
			return GetPrescribedChildsToy(def.PrescChildTypeIds.Frame) as FrameToy;
		}

		/// <summary>
		/// Returns true whenever a frame cubby exists, even if no building was found to remove it
		/// from.
		/// </summary>
		public bool RemoveFrameOfReference()
		{
			Cubby cubby = GetPrescribedChild(def.PrescChildTypeIds.Frame);
			if (cubby == null)
				return false;

			var building = GetBuilding();
			if(building != null)
				building.RemoveCubby(cubby);
			return true;
		}
        #endregion instrument

        #region Inputs, Measurements
        public InputBucket GetNominalInputBucket()
		{
			return GetPrescribedChildsToy(def.PrescChildTypeIds.NominalTargets) as InputBucket;
		}

		public InputBucket GetActualInputBucket(bool addIfNeeded = false)
		{
			// With addIfNeeded the measured-targets cubby and toy are created on demand; otherwise
			// the result may be null.
			return (addIfNeeded ? GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.MeasuredTargets) : GetPrescribedChildsToy(def.PrescChildTypeIds.MeasuredTargets)) as InputBucket;
		}
        public InputBucket GetHelperInputBucket()
        {
            return GetPrescribedChildsToy(def.PrescChildTypeIds.GuideTargets) as InputBucket;
        }

        public InputBucket GetHelperInputBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.GuideTargets) as InputBucket;
        }

        /// <summary>
        /// Never creates the bucket, so this may return null before the inputs exist.
        /// </summary>
        public MetrologyBuildingToy GetMeasurementTarget()
        {
            return GetActualInputBucket();
        }

        public bool CanUseTargets { get { return true; } }
        public bool CanUseClouds { get { return true; } }
        public bool SinglePointMeasurement { get { return false; } }

        /// <summary>
        /// Counts TargetToy items, looking into drill containers as well; returns 0 when no
        /// measured bucket exists.
        /// </summary>
        public int GetMeasurementCount()
        {
            var bucket = GetActualInputBucket();
            if (bucket == null)
                return 0;
            return bucket.GetSpecificChildToysAndDrillContainers<TargetToy>().Count;
        }
        #endregion Inputs

        #region vectors or cloud error outputs
        /// <summary>
        /// When enabling, the result is whatever the behavior reports (false for the base
        /// behavior); disabling always returns true after deleting the group.
        /// </summary>
        public bool OnMakeVectorGroupOptionChanged()
		{
			if (Behavior.Settings.MakeVectorGroup)
			{
				GetVectorGroupOrAdd();
				return Behavior.OnVectorGroupOptionEnabled(this);
			}
			else
			{
				DeleteVectorGroup();
			}
			return true;
		}

		public VectorGroupToy GetVectorGroup()
		{
			return GetPrescribedChildsToy(def.PrescChildTypeIds.VectorGroup) as VectorGroupToy;
		}

		/// <summary>
		/// An existing toy is reused only when its exact runtime type is VectorGroupToy; otherwise
		/// a new group named after this alignment replaces it, keeping the cubby's existing
		/// holders. The new instance also serves as the type to compare against.
		/// </summary>
		public VectorGroupToy GetVectorGroupOrAdd()
		{
			Cubby cubby = GetPrescribedChildOrAdd(def.PrescChildTypeIds.VectorGroup);
			if (cubby == null)
				return null;

			VectorGroupToy toy = new VectorGroupToy();
			if (cubby.GetToy() != null && cubby.GetToy().GetType() == toy.GetType())
				return cubby.GetToy() as VectorGroupToy;

			toy.Name = Name + Strings._Vectors;
			cubby.ReplaceToyKeepingExistingHolders(toy);
			return toy;
		}

		public void DeleteVectorGroup()
		{
			VectorGroupToy vg = GetVectorGroup();
			if (vg == null)
				return;

			// Deletion goes through the building so dependent deletions it triggers are carried
			// out too; with no building nothing is removed, but the debug line is still logged.
			this.GetMetrologyBuilding()?.PerformDeletionOfOutputsAndTriggeredDeletions(vg.Yield());
			logger.Debug("removed vector group for " + Name);
		}


		public void ClearVectorGroup()
		{
			GetVectorGroup()?.Clear();
		}

		public void OnMakeColoredCloudOptionChanged(bool makeCloud)
		{
			if (makeCloud)
				GetColoredCloudOrAdd();
			else
				DeleteColoredCloud();
		}

		public CloudToy GetColoredCloud()
		{
			return GetPrescribedChildsToy(def.PrescChildTypeIds.ColoredCloud) as CloudToy;
		}
		/// <summary>
		/// Same reuse rule as the vector group: only an exact CloudToy is kept, otherwise a new
		/// cloud named as the error cloud is put in its place.
		/// </summary>
		public CloudToy GetColoredCloudOrAdd()
		{
			Cubby cubby = GetPrescribedChildOrAdd(def.PrescChildTypeIds.ColoredCloud);
			if (cubby == null)
				return null;

			CloudToy toy = new CloudToy();
			if (cubby.GetToy() != null && cubby.GetToy().GetType() == toy.GetType())
				return cubby.GetToy() as CloudToy;

			toy.Name = Strings.Error_Cloud;
			cubby.ReplaceToyKeepingExistingHolders(toy);
			return toy;
		}

		public void DeleteColoredCloud()
		{
			CloudToy cld = GetColoredCloud();
			if (cld == null)
				return;

			this.GetMetrologyBuilding()?.PerformDeletionOfOutputsAndTriggeredDeletions(cld.Yield());
			logger.Debug("removed colored cloud for " + Name);
		}

		/// <summary>
		/// Unlike DeleteColoredCloud, keeps the cloud child but empties it and marks it invalid.
		/// </summary>
		public void InvalidateColoredCloud()
		{
			CloudToy cld = GetColoredCloud();
			if (cld == null)
				return;
			cld.Clear();
			cld.Valid = false;
		}
        #endregion outputs

        #region deserialization

        /// <summary>
        /// The behavior is restored first (its error-vector list is recreated if null), then the
        /// colored cloud gets its values list allocated when it reports it cannot hold regional
        /// values.
        /// </summary>
        public void PostDeserialize()
		{
			Behavior?.PostDeserialize(this);

			var cld = GetColoredCloud();
			if (cld != null && !cld.CanHaveRegionalValues())
				cld.AllocateValuesList();
		}
        #endregion deserialization
    }

}
