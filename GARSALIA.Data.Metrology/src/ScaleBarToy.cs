using System;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This class represents a measurement target which is used to measure an instrument's scale
    /// </summary>
    [Serializable()]
    public class ScaleBarToy : MetrologyBuildingToy, IComputable, IDirtManagement, IMeasurementTarget
    {
        /// <summary>Prescribed slots: the measured inputs and the actual curve.</summary>
        public enum Ids { ChildInputBucket = 1, ChildActualCurve = 3 }

        /// <summary>
        /// A nominal length of zero marks the bar as unset. The ratio then stays 0 and no
        /// correction is offered.
        /// </summary>
        private double nominalLength = 0;   // the true length of the bar
        private double measuredLength = 0;  // fitted distance between the fitted measured cones
        /// <summary>
        /// The ratio is MeasuredLength / NominalLength, e.g. measured 1000.2 over nominal 1000
        /// gives 1.0002.
        /// </summary>
        private double ratioMeasuredToNominal;   
        private bool dirty;
        private bool computationValid;
        private string reasonComputationIsInvalid;


        public double NominalLength
        {
            get { return nominalLength; }
            set { nominalLength = value; }
        }

        /// <summary>
        /// Gets the fitted distance between the two conical measuring targets
        /// </summary>
        public double MeasuredLength
        {
            get => measuredLength;
            set => measuredLength = value;
        }

        public double RatioMeasuredToNominal
        {
            get { return ratioMeasuredToNominal; }
            set { ratioMeasuredToNominal = value; }
        }

        public override string DescriptiveName => Strings.Scale_Bar;

        /// <summary>
        /// This function gets the scale (denominator) to multiply the instrument's scale by. This can be applied with the ApplyScaleToInstrument function.
        /// It returns false if no scale correction cannot be applied (usually because a target was not measured) and the parameters will be set to
        /// defaults.
        /// </summary>
        /// <param name="inst">The instument for which the uniform scale should be applied</param>
        /// <param name="scaleToAdd">The mutiple of the scale to invoke</param>
        /// <returns>False if there is no point is applying the scale.</returns>
        public bool GetScaleToApplyToInstrument(out Instrument inst, out double scaleToAdd)
        {
            inst = null;
            scaleToAdd = 1;
            // On every failure path inst is null and scaleToAdd is 1, so applying it anyway
            // changes nothing.
            if (SoleInputInstrument == null)
                return false;
            if (NominalLength <= 0)
                return false;
            if (RatioMeasuredToNominal <= 0)
                return false;

            inst = SoleInputInstrument;
            // This is the inverse of the ratio. A ratio of 1.0002 gives about 0.9998, which
            // shrinks the instrument's lengths back to nominal.
            scaleToAdd = 1 / RatioMeasuredToNominal;
            return true;
        }

        public bool Dirty
        {
            get => dirty;
            set => dirty = value;
        }

        public bool ComputationValid
        {
            get => computationValid;
            set => computationValid = value;
        }

        public string ReasonComputationIsInvalid
        {
            get => reasonComputationIsInvalid;
            set => reasonComputationIsInvalid = value;
        }

        /// <summary>
        /// Should compute the targets for measurement from the cones, representing the measured value
        /// </summary>
        /// <param name="spawnedChanges"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public bool Compute(System.Collections.Generic.List<SpawnedChange> spawnedChanges, System.Threading.CancellationTokenSource cancelToken = null)
        {
            // Results are reset first, so a failed computation never leaves stale values from an
            // earlier run.
            SoleInputInstrument = null;
            MeasuredLength = 0;
            RatioMeasuredToNominal = 0;

            ComputationValid = ComputeWorker();
            // The output line is created even when the computation fails, so it can be marked
            // invalid.
            var actual = GetActualPhysicalToyOrAdd();

            if (actual != null)
                actual.Valid = ComputationValid;


            return ComputationValid;
        }

        /// <summary>
        /// Used by the generic group tool to wire up the objects.  This should be a list of prescribed id's
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<int> GetPrescribedInputs()
        {
            return new System.Collections.Generic.List<int>() { (int)Ids.ChildInputBucket };
        }


        /// <summary>
        /// Used by the generic group tool to wire up the objects.  This should be a list of prescribed id's
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<int> GetPrescribedOutputs()
        {
            return new System.Collections.Generic.List<int>() { (int)Ids.ChildActualCurve };
        }

        private bool ComputeWorker()
        {
            System.Collections.Generic.List<Toy> childToys;
            // Only the read of the input bucket and its children is locked. The distance
            // computation runs outside the lock.
            lock (this)
            {
                var ib = GetInputBucket();
                if (ib == null) return false;

                childToys = ib.GetChildToysAndDrillContainers(); 
                // A null child list is not treated as invalid here. The next line then depends on
                // GetSpecificToys accepting a null list.
                if (((childToys != null) && ib.AreAnyPhysicalInputsInvalid(childToys)))
                    return false;
            }

            var points = childToys.GetSpecificToys<GARSALIA.Geometry.IPointReducible>();
            // Only the first two point-reducible inputs define the bar. Any extra inputs are
            // ignored.
            if (points.Count < 2)
                return false;

            var measuredFrom = new System.Collections.Generic.List<PhysicalToy>();
            measuredFrom.Add(points[0] as PhysicalToy);
            measuredFrom.Add(points[1] as PhysicalToy);

            // This is null when the two points were not measured by a single instrument, which
            // later blocks the scale correction.
            SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(measuredFrom);

            var firstPoint = points[0].GetReduciblePoint();
            var secondPoint = points[1].GetReduciblePoint();
            MeasuredLength = firstPoint.Distance(secondPoint);
            // Guards against division by zero. An unset nominal gives a ratio of 0, which
            // GetScaleToApplyToInstrument rejects.
            RatioMeasuredToNominal = NominalLength == 0 ? 0 : MeasuredLength / NominalLength;

            // This is null if the output slot holds something other than a LineToy. The length is
            // still valid in that case.
            var lt = GetActualOrAdd() as LineToy;
            if (lt != null)
            {
                lt.LineGeom.Set(firstPoint, secondPoint);
                lt.ShowDimensions = true;
            }
            return true;
        }


        /// <summary>
        /// Gets a pointer to the input instrument, if there is one.  There may or may not be one for a particular object.
        /// </summary>
        public Instrument SoleInputInstrument { get; set; }


        #region Hierarchy

        /// <summary>
        /// This function is to support the implementaion of prescribed children
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby result = null;
            if (id == (int)Ids.ChildInputBucket)
            {
                // The input bucket is added together with its toy. The output slot below is added
                // empty.
                result = new Cubby(new InputBucket() { Name = Strings.Input }, id);
                AddChild(result);
            }
            else if (id == (int)Ids.ChildActualCurve)
            {
                result = new Cubby(id);                 // just add the cubby. The receiver might add a target.
                AddChildWithoutToy(result);
            }
            if (result == null)
                result = base.MakePrescribedChild(id);
            return result;
        }

        /// <summary>
        /// This ensures the existence of the required cubbies
        /// </summary>
        public override void MakeRequiredChildren()
        {
            // Both slots must exist before Compute and the group tool wire up the inputs and
            // outputs.
            GetInputBucketOrAdd();
            GetActualPhysicalToyOrAdd();
        }

        /// <summary>
        /// This function gets the graph input if it is present
        /// </summary>
        /// <returns></returns>
        public InputBucket GetInputBucket() => GetPrescribedChildsToy((int)Ids.ChildInputBucket) as InputBucket;


        /// <summary>
        /// This function gets the graph input if it is present - adds it otherwise
        /// </summary>
        /// <returns></returns>
        public InputBucket GetInputBucketOrAdd() => GetPrescribedChildsToyOrAdd((int)Ids.ChildInputBucket) as InputBucket;

        /// <summary>
        /// Gets the actual coordinates, if present
        /// </summary>
        /// <returns></returns>
        public PhysicalToy GetActualPhysicalToy() => GetActual() as PhysicalToy;

        /// <summary>
        /// Gets the actual GRAPHIC, if present
        /// </summary>
        /// <returns></returns>
        private MetrologyBuildingToy GetActual() => GetPrescribedChildsToy((int)Ids.ChildActualCurve) as MetrologyBuildingToy;

        /// <summary>
        /// Gets the actual coordinates, adds one of not present
        /// </summary>
        /// <returns></returns>
        public PhysicalToy GetActualPhysicalToyOrAdd()
        {
            return GetActualOrAdd() as PhysicalToy;
        }

        /// <summary>
        /// Gets the actual GRAPHIC, adds one of not present
        /// </summary>
        /// <returns></returns>
        private MetrologyBuildingToy GetActualOrAdd()
        {
            // Null is returned only if the slot cannot be made. Callers must check for it.
            var prescribedHolder = GetPrescribedChildOrAdd((int)Ids.ChildActualCurve);
            if (prescribedHolder == null) return null;
            var desired = new LineToy();

            // An existing LineToy is reused so that its holders and references survive a
            // recompute.
            if (prescribedHolder.GetToy()?.GetType() == desired.GetType())
                return prescribedHolder.GetToy() as MetrologyBuildingToy;

            desired.Name = this.Name + " " + Strings.Actual;
            // A toy of any other type is replaced. The new line starts invalid until Compute sets
            // it.
            prescribedHolder.ReplaceToyKeepingExistingHolders(desired);
            PhysicalToy pt = desired;
            if (pt != null)
                pt.Valid = false;
            return desired;
        }

        Toy IComputable.GetPrescribedChildsToy(int id)
        {
            return base.GetPrescribedChildsToy(id);
        }

        Cubby IComputable.GetPrescribedChild(int id)
        {
            return base.GetPrescribedChild(id);
        }

        System.Collections.Generic.List<Cubby> IComputable.GetChildCubbies()
        {
            return base.GetChildCubbies();
        }


        #endregion

        #region IMeasurementTarget

        /// <summary>
        /// Gets the measurement target used to collect observations
        /// </summary>
        /// <returns></returns>
        public MetrologyBuildingToy GetMeasurementTarget()
        {
            // Observations are collected into the input bucket, which is created if missing.
            return GetInputBucketOrAdd();
        }


        /// <summary>
        /// Gets a value indicating whether the measurement target will use targets. 
        /// </summary>
        public bool CanUseTargets => true;


        /// <summary>
        /// Gets a value indicating whether the measurement target will use clouds
        /// </summary>
        public bool CanUseClouds => false;


        /// <summary>
        /// Gets a value indicating whether the measurement is meant to be a single point measurement, always false
        /// </summary>
        public bool SinglePointMeasurement => false;


        /// <summary>
        /// Gets the number of measurements added to the mixed measurement
        /// </summary>
        /// <returns></returns>
        public int GetMeasurementCount()
        {
            // Counts targets anywhere below the input bucket. The count is 0 when no bucket
            // exists.
            return GetInputBucket()?.GetSpecificChildToysAndDrillContainers<TargetToy>().Count ?? 0;
        }

        #endregion
    }
}
