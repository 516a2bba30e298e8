using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Optimization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GARSALIA.Fitting
{
    /// <summary>
    /// One instrument's six or seven solve variables. These set DeltaTrans, which is applied on top
    /// of the fixed original instrument-to-world transform.
    /// </summary>
    public class NetworkAlignmentInstrument : IVariables
    {
        public string Name;
        public bool VaryScale = false;
        private NetworkAlignmentSolver Network;
        public NetworkAlignmentUncertaintyProfile UncertaintyProfile;
        public double PerturbLength = 0.0001;
        public double PerturbAngle = 0.0001;
        public double PerturbScale = 0.0001;
        public object SourceInstrumentObject;
        // All the measurements this instrument saw
        public List<NetworkAlignmentMeasurement> Measurements = new List<NetworkAlignmentMeasurement>();
        // All the instruments measured points will be translated by this transformation
        public NScalingTransform DeltaTrans = new NScalingTransform();
        // The measured points are set in the instruments local space. The InstrumentToWorld transformation represents the
        // location of that instruments origin. DeltaTrans normally is the identity transformation, however after an alignment
        // based on point association it is set equal to the values determined by the associated point network algorithm.
        public NScalingTransform OriginalInstrumentToWorld = new NScalingTransform();

        public NetworkAlignmentInstrument(NetworkAlignmentSolver net, string name, NScalingTransform instToWorld, NetworkAlignmentUncertaintyProfile uncertainty, object sourceInst)
        {
            Name = name;
            // The transform is copied, so later changes to the caller's transform do not move this
            // instrument.
            OriginalInstrumentToWorld = instToWorld.MakeCopy();
            SourceInstrumentObject = sourceInst;
            Network = net;
            UncertaintyProfile = uncertainty;
        }

        /// <summary>
        /// Return the full transformation from instrument frame to world. The delta can be acquired by multiplying ToWorld on the right by the inverse of FromWorld.
        /// </summary>
        public NScalingTransform InstrumentToWorld
        {
            get
            {
                // The delta is applied on the world side, after the original instrument placement.
                var result = DeltaTrans * OriginalInstrumentToWorld;
                result.Normalize();
                return result;
            }
        }

        public void AddMeasurement(string name, NVector measInInst, object sourceMeas)
        {
            Measurements.Add(new NetworkAlignmentMeasurement(this, measInInst, name, sourceMeas));
        }

        public double AverageMeasurementComponentUncertainty { get { return Network.AverageMeasurementComponentUncertainty; } }

        #region IVariables

        public int GetXVariableCount()
        {
            if(!VaryScale)
            {
                return 6;
            }
            return 7;
        }

        public double[] GetXVariablePerturbationValues()
        {
            List<double> result = new List<double>();
            result.Add(PerturbLength);
            result.Add(PerturbLength);
            result.Add(PerturbLength);
            result.Add(PerturbAngle);
            result.Add(PerturbAngle);
            result.Add(PerturbAngle);
            if(VaryScale)
            {
                result.Add(PerturbScale);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Values come from DeltaTrans, not the full transform, so an identity delta starts the
        /// solve at zero translation and zero rotation.
        /// </summary>
        public double[] GetXVariables()
        {
            var local = DeltaTrans.MakeCopy();
            double scale = local.RemoveScale();
            NVector trans = local.GetTranslation();
            NAngleVector ang = local.GetRotation();

            List<double> result = new List<double>();
            result.Add(trans.x);
            result.Add(trans.y);
            result.Add(trans.z);
            result.Add(ang.rX);
            result.Add(ang.rY);
            result.Add(ang.rZ);
            if(VaryScale)
            {
                result.Add(scale);
            }
            return result.ToArray();
        }

        /// <summary>
        /// A new transform is built, so without VaryScale any scale that was already in DeltaTrans
        /// is dropped here.
        /// </summary>
        public void SetFromXVariables(double[] x)
        {
            var local = new NScalingTransform();
            local.SetTranslation(new NVector(x[0], x[1], x[2]));
            local.SetRotation(new NAngleVector(x[3], x[4], x[5]));
            if(VaryScale)
            {
                local.InsertScale(x[6]);
            }
            DeltaTrans = local;
        }
        #endregion
    }

    public class NetworkAlignmentPoint : ISolveable
    {
        private const double perturbLinear = 0.0001;
        public string Name;
        // Define the measurements themselves, these measurements should not change. Transformations refer to the instrument they are attached to in InstrumentToWorld.
        public List<NetworkAlignmentMeasurement> Measurements = new List<NetworkAlignmentMeasurement>();
        /// <summary>
        /// Null when the point has a single measurement, because that point is taken directly from
        /// the measurement.
        /// </summary>
        public List<NVector> ComponentErrors; // The differences between the computed point and each measurement in world coordinates. Represents how far the point is off from each measurement.
        // Test results. All measurements may not be appropriate for selecting a point, but the point can still be computed and information on this can be extracted.
        public NVector ComputedPointInWorld = new NVector();

        public NetworkAlignmentPoint(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Zero measurements fail. One measurement is copied exactly. Two or more are solved by
        /// least squares starting from ComputedPointInWorld.
        /// </summary>
        public bool ComputePoint()
        {
            if(Measurements.Count < 1)
            {
                return false;
            }
            if(Measurements.Count == 1)
            {
                // Hold the instrument at exactly the measured point.
                ComputedPointInWorld = Measurements.First().GetMeasuredPointInWorld();
                ComponentErrors = null;
                return true;
            }

            // Setup Solver for this point based on the complexity required to solve the set of points
            SystemSolver solver = new SystemSolver(this);

            // Solve the system
            var solveSuccess = solver.Solve(cancelToken: null);
            if(!solveSuccess)
            {
                return false;
            }
            return true;
        }

        public List<object> GetSourceObjects()
        {
            return Measurements.Select(v => v.SourceMeasurementObject).ToList();
        }

        public double GetMaxError()
        {
            // The added 0.000001 gives a small positive floor, so the result is never zero even
            // when there are no errors.
            return (ComponentErrors ?? new List<NVector>()).Select(err => err.Length()).Concat(new double[] { 0.000001 }).Max();
        }

        #region ISolveable Methods

        public void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            variablesX = 3;
            // With fewer than two measurements there is nothing to solve; ComputePoint does not
            // run the solver in that case.
            if(Measurements.Count < 2)
            {
                equationsRHS = 0;
                return;
            }
            // Use all 3 weighted component differences of each measurement to drive the solution.
            equationsRHS = Measurements.Count * 3;
        }

        public void GetPerturbationValues(double[] dx)
        {
            dx[0] = perturbLinear;
            dx[1] = perturbLinear;
            dx[2] = perturbLinear;
        }

        public void GetXFromObject(double[] x)
        {
            x[0] = ComputedPointInWorld.x;
            x[1] = ComputedPointInWorld.y;
            x[2] = ComputedPointInWorld.z;
        }

        public void SetObjectFromX(double[] x)
        {
            ComputedPointInWorld.Set(x[0], x[1], x[2]);
        }

        public void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            // set all the component errors
            ComponentErrors = Measurements.Select(meas => ComputedPointInWorld - meas.GetMeasuredPointInWorld()).ToList();

            // index through all measurements
            int wrIdx = 0;
            foreach (var meas in Measurements)
            {
                // Three equations per measurement in the same order as Measurements, matching the
                // Count * 3 from GetSystemSize.
                var weighted = meas.GetWeightedErrorsInMeasurementFrame(ComputedPointInWorld);
                rhsResult[wrIdx++] = weighted.x;
                rhsResult[wrIdx++] = weighted.y;
                rhsResult[wrIdx++] = weighted.z;
            }
        }

        #endregion
    }

    public class NetworkAlignmentMeasurement
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(NetworkAlignmentMeasurement));
        public readonly NetworkAlignmentInstrument SourceInstrument; // Always required knows the instrument the measurement came from.
        public readonly NVector MeasuredPointInInstrument; // Always required measured point the object saw.
        public readonly string Name; // Always needed for reporting.
        public readonly object SourceMeasurementObject; // For giving access to the source object and not much else.
        public NetworkAlignmentPoint Point; // Only set when the measurement gets assigned to a point, may be assigned to only one point, or none.
        // Precalculated transformation information to make the distance calculation fast. Measurements could come in at greater than 2KHz. Map a direction vector from the world frame to the measurment frame.
        // The measurement frame is a local frame with the origin on a specific measurement and the direction of best track being one of the z axes.
        private NTransform MeasurementFrameInInstrument;
        public NFreeVector MeasurementUncertaintyInMeasurementFrame;
        private NFreeVector measurementComponentWeighting;

        public NetworkAlignmentMeasurement(NetworkAlignmentInstrument inst, NVector measInInst, string name, object sourceMeas)
        {
            SourceInstrument = inst;
            MeasuredPointInInstrument = measInInst;
            Name = name;
            SourceMeasurementObject = sourceMeas;
            PrepareMeasurementForWeighting();
        }

        public NVector GetMeasuredPointInWorld()
        {
            return (SourceInstrument.InstrumentToWorld * MeasuredPointInInstrument);
        }

        public NFreeVector GetWeightedErrorsInMeasurementFrame(NVector computedPointInWorld)
        {
            // The computed point is mapped into this measurement's local frame, whose origin is
            // the measured point, so its coordinates are the error components.
            NVector inMeasFrame = (!(SourceInstrument.InstrumentToWorld * MeasurementFrameInInstrument)) * computedPointInWorld;
            NFreeVector weighting = MeasurementComponentWeighting;
            NFreeVector Result = new NFreeVector();
            Result.x = inMeasFrame.x * weighting.x;
            Result.y = inMeasFrame.y * weighting.y;
            Result.z = inMeasFrame.z * weighting.z;
            return Result;
        }

        private void PrepareMeasurementForWeighting()
        {
            // Compute the transformation of the measurement frame convert to instrument space
            NTransform newT = new NTransform();
            newT.SetTranslation(MeasuredPointInInstrument); // Translate to the measured part location

            NUnitVector basis = new NUnitVector(0, 0, 1);
            // Near the instrument's z axis, that axis cannot serve as the second basis direction,
            // so the y axis is used within 10 degrees of it.
            if (basis.AngleBetweenIgnoreSign(MeasuredPointInInstrument.ToUnitVector()) < 10.0)
            {
                basis = new NUnitVector(0, 1, 0); // If the measurement is close to coincident with the z axis of the instrument, use a different basis
            }
            newT.SetRotationZAxisXAxis(MeasuredPointInInstrument.ToUnitVector(), basis); // Rotate so that the best track is along the z axis
            MeasurementFrameInInstrument = newT;
            MeasurementUncertaintyInMeasurementFrame = SourceInstrument.UncertaintyProfile?.GetUncertaintyComponentsInMeasurementFrame(MeasuredPointInInstrument);
        }

        private NFreeVector MeasurementComponentWeighting
        {
            get
            {
                // The weighting is computed once and cached; later changes to the network's
                // average uncertainty are not picked up.
                return measurementComponentWeighting ?? (measurementComponentWeighting = ComputeMeasurementWeighting());
            }
        }

        /// <summary>
        /// Each component weight is the average uncertainty divided by this component's
        /// uncertainty. For example, an average of 0.02 and a component of 0.05 gives 0.4. A zero
        /// or missing value leaves the weight at 1.
        /// </summary>
        private NFreeVector ComputeMeasurementWeighting()
        {
            NFreeVector result = new NFreeVector(1.0, 1.0, 1.0);
            var avgCompUncertainty = SourceInstrument.AverageMeasurementComponentUncertainty;
            if(avgCompUncertainty == 0)
            {
                return result;
            }
            if(MeasurementUncertaintyInMeasurementFrame == null)
            {
                return result;
            }
            if (MeasurementUncertaintyInMeasurementFrame.x != 0)
            {
                result.x = avgCompUncertainty / MeasurementUncertaintyInMeasurementFrame.x;
            }
            if (MeasurementUncertaintyInMeasurementFrame.y != 0)
            {
                result.y = avgCompUncertainty / MeasurementUncertaintyInMeasurementFrame.y;
            }
            if (MeasurementUncertaintyInMeasurementFrame.z != 0)
            {
                result.z = avgCompUncertainty / MeasurementUncertaintyInMeasurementFrame.z;
            }
            return result;
        }
    }
}
