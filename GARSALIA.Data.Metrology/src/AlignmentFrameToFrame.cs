/*
 * Computes a frame-to-frame alignment by choosing one nominal frame and one actual frame from the
 * alignment's input buckets, then returning nominal times the inverse of actual as a scaling
 * transform with a success flag. A single frame placed directly in the nominal bucket is preferred
 * as the nominal. Failing that, the nominal comes from the construction that produced the single
 * actual construction frame, and if neither is available the identity is used. The actual frame is
 * the single construction frame when valid, otherwise the single plain frame in the actual bucket.
 * Invalid or missing inputs return (null, false), usually with ReasonComputationIsInvalid set.
 */
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [System.Serializable]
    public class AlignmentFrameToFrame : AlignmentBehavior
    {
        public override string DescriptiveName { get { return Strings.Frame_Alignment; } }

        private static ILogIt logger = LogItFactory.Instance.GetLogger("AlignmentFrameToFrame");

        public override (NScalingTransform, bool) PerformAlignment(Alignment align, System.Threading.CancellationTokenSource cancelToken)
        {
            // An inactive alignment fails quietly, without setting a reason.
            if (!align.Active) return (null, false);

            NTransform nominalFrame = null;
            var nomBucket = align.GetNominalInputBucket();
            // The "== true" comparison treats a missing nominal bucket as valid, so having no
            // nominal data is not an error and simply leads to the identity nominal below.
            if (nomBucket?.AreAnyPhysicalInputsInvalid() == true)
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_nominal_data);
                return (null, false);
            }
            var nominalFrames = nomBucket?.GetSpecificChildToysAndDrillContainers<FrameToy>();
            // Only exactly one directly given nominal frame is used; zero or several leave
            // nominalFrame null so the construction nominal or the identity can take over.
            if (nominalFrames?.Count == 1)
            {
                // nominal (CAD) is specified directly -> prioritize it
                nominalFrame = nominalFrames[0].Frame.MakeCopy();
            }

            NTransform actualFrame = null;
            var actBucket = align.GetActualInputBucket();
            // A missing actual bucket fails without a reason string, unlike the invalid-input
            // cases.
            if (actBucket == null)
                return (null, false);
            if (actBucket.AreAnyPhysicalInputsInvalid())
            {
                align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                return (null, false);
            }

            // Collects frames that are the actual results of constructions held in the actual
            // bucket.
            var actualConstructionFrames = actBucket.GetSpecificChildToysAndDrillContainers<Construction>()
                .Where(actualConstruction => actualConstruction.GetActual() is FrameToy)
                .Select(actualConstruction => actualConstruction.GetActual() as FrameToy)
                .ToList();

            // Only exactly one construction frame is used; with zero or several, the plain-frame
            // fallback below decides.
            if (actualConstructionFrames?.Count == 1)
            {
                var actualConstructionFrame = actualConstructionFrames[0];
                var construction = actualConstructionFrame.GetConstructionWhoMakesMe();
                // nominal = nominal (or computed nominal of that), coerced to be a Frame
                if (construction?.GetNominalOrComputedNominal() is FrameToy nomFr && nominalFrame == null && nomFr.Valid)
                {
                    nominalFrame = nomFr.Transform;
                    logger.Info($"  Frame alignment - using construction's nominal for alignment: {nomFr}");
                }

                // actual = actual 
                if (actualConstructionFrame.Valid)
                    actualFrame = actualConstructionFrame.Frame.MakeCopy();
            }

            if (actualFrame == null)
            {
                var actualFrames = actBucket.GetSpecificChildToysAndDrillContainers<FrameToy>();
                // If exactly one frame is present but it is invalid, the alignment fails with a
                // reason set.
                if (actualFrames?.Count == 1)
                {
                    // can fall back to physical input construction
                    // actual = given physical input
                    if (actualFrames[0].Valid)
                        actualFrame = actualFrames[0].Frame.MakeCopy();
                    else
                    {
                        align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                        return (null, false);
                    }
                }
                else
                {
                    // case and messaging - need physical inputs for alignment
                    align.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_actual_frame);
                    return (null, false);
                }
            }

            if (nominalFrame == null)
                nominalFrame = new NTransform();  // identity - to include normal things like name, number, etc.

            // alignment = nominal * Inv(actual)
            NTransform gross = nominalFrame * !actualFrame;
            gross.Normalize();
            return (gross.ToScalingTransform(), true);
        }
    }
}
