/*
 * Checks two alignment kinds on a test building: a best fit from two measured and nominal point
 * pairs, and a frame-to-frame fit that moves a measured frame construction onto a nominal frame.
 * Each test adds an instrument and its targets, adds an alignment and makes it active, and
 * attaches its nominal and measured inputs. It then marks the alignment changed and sweeps the
 * building. Points and frames are read only after Sweep, and ComputationValid is asserted first,
 * with the invalid reason as its message.
 */
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Xunit;

namespace DataMetrology.Tests
{
    public class AlignmentTests
    {
        /// <summary>
        /// Two point pairs: the best fit lines the measured pair up with the nominal pair (three or
        /// more pairs solve through the optimizer provider, whose licence check stays in force).
        /// </summary>
        [Fact]
        public void BestFitAlignment_MovesTheInstrument_SoItsMeasuredPointsLandOnTheNominals()
        {
            var bld = TestBuilding.New();
            var inst = bld.AddTestInstrument("Tracker");
            var measured = bld.AddPointGroup(bld.Root, "Measured").Toy<PointGroupToy>();
            var nominals = bld.AddPointGroup(bld.Root, "Nominal").Toy<PointGroupToy>();
            // Measured A and B are 5 apart along x, and the nominals with the same names are 5
            // apart along y. A rigid move can therefore put both exactly on the nominals, e.g. a
            // turn taking x onto y plus a shift to (1, 2, 3).
            var a = bld.AddTestTarget(measured, "A", new NVector(0, 0, 0), inst).Toy<TargetToy>();
            var b = bld.AddTestTarget(measured, "B", new NVector(5, 0, 0), inst).Toy<TargetToy>();
            bld.AddPoint(nominals, "A", new NVector(1, 2, 3));
            bld.AddPoint(nominals, "B", new NVector(1, 7, 3));
            // Other is in neither group, so it is no input of the alignment.
            var other = bld.AddTestTarget(bld.Root, "Other", new NVector(2, 2, 2), inst).Toy<TargetToy>();

            var align = bld.AddAlignment(bld.Root, "Best fit", inst, new AlignmentBestFit()).Toy<Alignment>();
            bld.SetAlignmentActive(align, true);
            align.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.NominalTargets).AddChild(new GARSALIA.Data.Framework.Cubby(nominals));
            align.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.MeasuredTargets).AddChild(new GARSALIA.Data.Framework.Cubby(measured));
            // The alignment is marked changed only after both groups are attached, and the sweep
            // runs before any result is read.
            bld.OnThingChanged(align);
            bld.Sweep();

            Assert.True(align.ComputationValid, align.ReasonComputationIsInvalid);
            TestBuilding.Near(new NVector(1, 2, 3), a.Point);
            TestBuilding.Near(new NVector(1, 7, 3), b.Point);
            // Every item the instrument measured moves with it.
            TestBuilding.Near(inst.InstTrans * new NVector(2, 2, 2), other.Point);
            Assert.True(other.Point.Distance(new NVector(2, 2, 2)) > 1);   // it was measured at (2, 2, 2) with the instrument at the origin
        }

        [Fact]
        public void FrameAlignment_MovesTheMeasuredFrameOntoTheNominalFrame()
        {
            var bld = TestBuilding.New();
            var inst = bld.AddTestInstrument("Tracker");

            // The measured frame: origin (1, 2, 3), z along (0, 1, 1), x along (1, 0, 0).
            var frame = bld.AddConstruction(bld.Root, "Measured frame", new FrameWizardBehavior()).Toy<Construction>();
            var data = frame.GetInputBucket();
            var primary = data.GetPrescribedChildsToyOrAdd((int)FrameWizardContainerIndex.PrimaryAxis);
            var secondary = data.GetPrescribedChildsToyOrAdd((int)FrameWizardContainerIndex.SecondaryAxis);
            var origin = data.GetPrescribedChildsToyOrAdd((int)FrameWizardContainerIndex.Origin);
            bld.AddTestTarget(primary, "z1", new NVector(1, 2, 3), inst);
            bld.AddTestTarget(primary, "z2", new NVector(1, 6, 7), inst);
            bld.AddTestTarget(secondary, "x1", new NVector(1, 2, 3), inst);
            bld.AddTestTarget(secondary, "x2", new NVector(6, 2, 3), inst);
            // The origin target is measured at (1, 2, 3), the measured frame's origin, so after
            // alignment it should sit on the nominal frame's translation.
            var originTarget = bld.AddTestTarget(origin, "o", new NVector(1, 2, 3), inst).Toy<TargetToy>();

            var nominalFrame = new NTransform();
            nominalFrame.Set(10, 0, 0, 0, 0, 90);
            var nominal = bld.AddFrame(bld.Root, "Nominal frame", nominalFrame).Toy<FrameToy>();

            var align = bld.AddAlignment(bld.Root, "Frame alignment", inst, new AlignmentFrameToFrame()).Toy<Alignment>();
            bld.SetAlignmentActive(align, true);
            align.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.NominalTargets).AddChild(new GARSALIA.Data.Framework.Cubby(nominal));
            // The measured frame goes in through the actual input bucket, while the nominal frame
            // goes in as a nominal targets child, as the nominal group does in the best-fit test.
            align.GetActualInputBucket(true).AddChild(new GARSALIA.Data.Framework.Cubby(frame));
            bld.OnThingChanged(align);
            bld.Sweep();

            Assert.True(align.ComputationValid, align.ReasonComputationIsInvalid);
            var actual = ((FrameToy)frame.GetActual()).Frame;
            // The whole measured frame, not just its origin, has to match the nominal within 1e-6;
            // on failure the message prints both.
            Assert.True(actual.IsEqualWithinTolerance(nominalFrame, 1e-6), $"{actual} vs {nominalFrame}");
            TestBuilding.Near(nominalFrame.GetTranslation(), originTarget.Point);
        }
    }
}
