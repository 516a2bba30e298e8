/*
 * Fills a MetrologyBuilding with sample content for tests: instruments, nominal and measured point
 * groups, constructions, alignments, comparisons, drift checks, cloud bundles, drawings, reports
 * and self-referencing subtrees. There are three entry points: the full build, a lightweight build
 * and a one-of-each-toy build. They share helpers that make point data with observations, set up
 * alignments and list toy types through reflection. Most values come from SetRandom, MakeRandom or
 * Globals.Rand, so buildings differ from run to run; the RPS and quick-align point-pair sets use
 * fixed coordinates instead. Inside BuildTestBuilding the order matters: the target list gathered
 * from "Feature Points" feeds later steps, and the frame construction must exist before the RPS
 * alignment takes its frame of reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// Static helpers only; apart from the logger they keep no state between calls, so each call
	/// adds new items to whatever building it is given.
	/// </summary>
	public static class MetrologyBuildingTestDataBuilder
	{
		#region Static methods
		/// <summary>
		/// AddAllToyTypes creates a node with this name under bld.Top, so callers can find the
		/// one-of-each-toy subtree by name.
		/// </summary>
		public const string AllToyTypesNodeName = "All Toy Types";

		#region Building

		/// <summary>
		/// This method builds an example of everything in the building and then sweeps up accumulated dirt.
		/// </summary>
		public static void BuildTestBuildingAndSweep(MetrologyBuilding bld)
		{
			// The full build runs first, so the sweep acts on the finished tree.
			BuildTestBuilding(bld);
			bld.SweepUpAccumulatedDirt(true);
		}

		/// <summary>
		/// This method builds an example of everything in the building.
		/// </summary>
		public static void BuildTestBuilding(MetrologyBuilding bld)
		{
			logger.Debug("BuildTestBuilding (the big one)");

			#region Nominals and feature points
			// No instrument is passed for this group, so BuildTestPointData fills it with plain
			// PointToy children rather than targets with observations.
			var nominalData = bld.AddNode(bld.Root.GetToy(), "Nominals");
			BuildTestPointData(bld.AddPointGroup(nominalData, "General Pts").GetToy() as PointGroupToy);

			// set up the arm
			var inst = new Instrument() { Name = "Absolute Arm 7325SI", InterfacePlugInID = "Romer_Absolute_Generic_6Axis" };
			// The arm is registered before the feature points are built, because each observation
			// those points create is bound to this instrument.
			bld.AddInstrument(bld.Root.GetToy(), inst.Name, inst);

			// The instrument is passed this time, so every generated child is a TargetToy with one
			// ObservationXyz under its observations bucket.
			var featDatum = bld.AddPointGroup(bld.Root.GetToy(), "Feature Points").GetToy() as PointGroupToy;
			BuildTestPointData(featDatum, inst: inst);

			// add all the target measurements to the group so we can find them later.
			var list = new List<TargetToy>();
			// Keeps only children that are Cubbies holding a TargetToy, in child order. Later
			// steps use list[0], list[1], list[2] and list.Last(), so they rely on this loop
			// finding at least three targets.
			foreach (Thing thing in featDatum.Children)
			{
				var cubby = thing as Cubby;
				if (cubby != null)
				{
					var target = cubby.Data as TargetToy;
					if (target != null) list.Add(target);
				}
			}
			#endregion

			#region Plane Fit

			// create a plane fit to all measurments
			var pfToy = bld.AddConstruction(bld.Root.GetToy(), "Plane Fit", new PlaneBehavior()).GetToy() as Construction;
			// GetInputBucketOrAdd creates the input bucket if the construction has none. The loop
			// then wraps each collected target in a new Cubby, so the plane fit takes every
			// measured feature point as input.
			var planeBucket = pfToy.GetInputBucketOrAdd();
			foreach (TargetToy target in list)
			{
				planeBucket.AddChild(new Cubby(target));
			}
			#endregion

			#region Frame Construction

			// The frame wizard's input bucket is read without the OrAdd form. The three slots
			// below are prescribed children selected by FrameWizardContainerIndex.
			var fcToy = bld.AddConstruction(bld.Root.GetToy(), "Frame Construction", new FrameWizardBehavior()).GetToy() as Construction;
			var fcBucket = fcToy.GetInputBucket();

			var segOne = fcBucket.GetPrescribedChildsToy((int)FrameWizardContainerIndex.PrimaryAxis);
			var secAxLine = fcBucket.GetPrescribedChildsToy((int)FrameWizardContainerIndex.SecondaryAxis);
			var dropPtGrp = fcBucket.GetPrescribedChildsToy((int)FrameWizardContainerIndex.Origin);
			#endregion

			#region add measured extra point used to pick seg one direction
			// The plane fit's actual-object holder goes into the primary axis slot, so the frame's
			// first axis is derived from the plane fit.
			var path1 = pfToy.GetPrescribedChildsToy(NoSaveConstants.HolderIDActualObject);
			segOne.AddChild(new Cubby(path1));
			#endregion

			#region add Secondary Axis Line
			// The secondary axis is a random LineToy reached only through this cubby; it is not
			// added anywhere else in the tree.
			var secAxisLine = new LineToy() { Name = "Secondary Axis Line" };
			secAxisLine.LineGeom.SetWithRandomData();
			secAxLine.AddChild(new Cubby(secAxisLine));
			#endregion

			#region add drop point
			// The last collected feature target serves as the frame origin.
			var secAxLineTarg = list.Last();
			dropPtGrp.AddChild(new Cubby(secAxLineTarg));
			#endregion

			#region add alignment to frame
			// The frame-to-frame alignment is made active and its measured-targets slot receives
			// the frame construction's result. If that result holder is null, the alignment is
			// left without measured input.
			var alToy = bld.AddAlignment(bld.Root.GetToy(), "Alignment Frame Wizard", inst, new AlignmentFrameToFrame()).GetToy() as Alignment;
			bld.SetAlignmentActive(alToy, true);
			var alMeasFrameData = alToy.GetPrescribedChildsToy(def.PrescChildTypeIds.MeasuredTargets);
			var fcFrameData = fcToy.GetPrescribedChildsToy(NoSaveConstants.HolderIDActualObject);
			if (fcFrameData != null) alMeasFrameData.AddChild(new Cubby(fcFrameData));
			#endregion

			#region add Ellipse
			// AddAllGeometries makes its own "Geometries" node under the root, holding one random
			// toy of each geometry kind.
			AddAllGeometries(bld.Root.GetToy());
			var ellToy = bld.AddConstruction(bld.Root.GetToy(), "Ellipse", new EllipseBehavior()).GetToy();
			// Each feature construction below follows the same pattern: get or create its input
			// bucket, then add a fixed number of random points named with their loop index, here
			// six named "fpt 0" to "fpt 5".
			var ellToyData = ellToy.GetPrescribedChildsToyOrAdd(NoSaveConstants.HolderIDInputBucket);
			for (int i = 0; i < 6; ++i)
			{
				var pt = new NVector();
				pt.SetRandom(8);
				bld.AddPoint(ellToyData, "fpt " + i.ToString(), pt);
			}
			#endregion

			#region add cone
			// The cone gets twelve random input points instead of six.
			var coneToy = bld.AddConstruction(bld.Root.GetToy(), "Cone", new ConeBehavior()).GetToy();
			var coneDataBucket = coneToy.GetPrescribedChildsToyOrAdd(NoSaveConstants.HolderIDInputBucket);
			for (int i = 0; i < 12; ++i)
			{
				var pt = new NVector();
				pt.SetRandom(15);
				bld.AddPoint(coneDataBucket, "fpt " + i.ToString(), pt);
			}
			#endregion

			#region add point
			// This point feature is set to ConstructionMethod.FitToPoints, so it is fed six random
			// points like the ellipse instead of a single measurement.
			var pointToy = bld.AddConstruction(bld.Root, "Point Feature", new PointBehavior() { DesiredConstructionMethod = ConstructionMethod.FitToPoints }).GetToy();
			var pointToyData = pointToy.GetPrescribedChildsToyOrAdd(NoSaveConstants.HolderIDInputBucket);
			for (int i = 0; i < 6; ++i)
			{
				var pt = new NVector();
				pt.SetRandom(8);
				bld.AddPoint(pointToyData, "fpt " + i.ToString(), pt);
			}
			#endregion

			#region add line
			var lineToy = bld.AddConstruction(bld.Root, "Line Feature", new LineBehavior()).GetToy();
			var lineBucket = lineToy.GetPrescribedChildsToyOrAdd(NoSaveConstants.HolderIDInputBucket);
			for (int i = 0; i < 6; ++i)
			{
				var pt = new NVector();
				pt.SetRandom(8);
				bld.AddPoint(lineBucket, "linept " + i.ToString(), pt);
			}
			#endregion

			// These three are added empty; they only make sure each container type is present in
			// the building.
			bld.AddPointGroup(bld.Root, "New Pt Group");
			bld.AddCrossSectionAnalysis(bld.Root, "Cross Section Analysis");
			bld.AddCloudBundle(bld.Root, "Cloud Bundle", true, false);

			#region add scalebar
			// The scale bar toy is built first, then attached, and its input bucket is taken from
			// that same instance and given two random points.
			var scalebarToy = new ScaleBarToy();
			bld.AddScaleBar(bld.Root.GetToy(), "Scale Bar", scalebarToy);
			var scalebarBucket = scalebarToy.GetInputBucketOrAdd();
			for (int i = 0; i < 2; ++i)
			{
				var pt = new NVector();
				pt.SetRandom(15);
				bld.AddPoint(scalebarBucket, "SB " + i.ToString(), pt);
			}
			#endregion

			#region add comparison
			// The comparison gets ten random input points. Its reference plane is added to the
			// root as a toy of its own and is also referenced from the comparison's reference
			// bucket.
			var comparisonToy = new ComparisonToy();
			bld.AddComparisonToy(bld.Root.GetToy(), "Comparison", comparisonToy);
			var comparisonBucket = comparisonToy.GetInputBucketOrAdd();
			for (int i = 0; i < 10; ++i)
			{
				var pt = new NVector();
				pt.SetRandom(15);
				bld.AddPoint(comparisonBucket, "pt " + i.ToString(), pt);
			}

			InputBucket refBucket = comparisonToy.GetReferenceBucketOrAdd();
			var plane = new PlaneToy();
			plane.BoundedPlaneGeom.SetWithRandomData();
			bld.AddToy(bld.Root.GetToy(), "reference Plane", plane);
			refBucket.AddChild(new Cubby(plane));
			#endregion

			#region Point Group Copier

			// The copier's input bucket receives a new point group of random plain points;
			// BuildTestPointData is called without an instrument, so no observations are made.
			var pgcToy = bld.AddConstruction(bld.Root, "Point Group Copier", new PointGroupBehavior()).GetToy() as Construction;
			BuildTestPointData(bld.AddPointGroup(pgcToy.GetInputBucket(), "input grp").GetToy() as PointGroupToy);
			#endregion

			#region Best Fit
			PointGroupToy nominalPointGroup;
			PointGroupToy measuredPointGroup;
			Instrument bfAlignmentInst;
			// The best-fit setup adds its own instrument and point groups under the root; the
			// three out values are not used further here.
			BuildBestFitAlignmentTest(bld, false, out bfAlignmentInst, out nominalPointGroup, out measuredPointGroup);
			#endregion

			#region Drawing
			// One drawing holding a graphical view and a callout item.
			DrawingToy drawing = bld.AddDrawing(bld.Root, "My Drawing", new DrawingToy()).GetToy() as DrawingToy;
			bld.AddDrawingItemToDrawing(drawing, Strings.View, new DrawingGraphicalView());
			bld.AddDrawingItemToDrawing(drawing, Strings.Callout, new DrawingCallout());
			#endregion

			#region Report

			// The report section points at the plane fit and the frame construction, which both
			// exist by this point.
			var report = bld.AddReport(bld.Root, "MyReport").GetToy() as ReportToy;

			ReportSectionToy section = bld.AddToy(report, "rep section", new ReportSectionToy()).GetToy() as ReportSectionToy;
			bld.AddReportItem(section, "rep item1", pfToy);
			bld.AddReportItem(section, "rep item2", fcToy);

			#endregion

			#region play list
			var playList = new PlayList();
			bld.AddPlayList(bld.Root, "Play List", playList);
			#endregion

			#region RPS Alignment
			// The RPS alignment takes as its frame of reference the frame construction's actual
			// physical toy cast to FrameToy, which is why the frame construction is built first.
			var rpsAlignmentCubby = BuildRPSAlignmentTest(bld);
			(rpsAlignmentCubby.GetToy() as Alignment).SetFrameOfReference(fcToy.GetActualPhysicalToy() as FrameToy);
			#endregion

			#region QuickAlign
			// Adds a quick-align alignment with six nominal and measured point pairs; the returned
			// cubby is not used here.
			var quickAlignCubby = BuildQuickAlignTest(bld);
			#endregion

			#region add single point

			// Now add single point
			var singlePointCubby = bld.AddConstruction(bld.Root, "Single Point", new PointBehavior());
			// This point construction is fed through its measurement target with one fixed point
			// (10, 3, 2), not through an input bucket.
			var singlePointConstruction = singlePointCubby.GetToy() as Construction;
			var singlePointMeasurementBucket = singlePointConstruction.GetMeasurementTarget();
			bld.AddPoint(singlePointMeasurementBucket, "SP1", new NVector(10, 3, 2));

			#region add nominal point and extracted circle
			// The nominal point is added to the root as a toy and then set as the construction's
			// nominal, so it is both in the tree and linked from the construction.
			var nomPointValue = new PointToy();
			nomPointValue.Point.SetRandom(1);
			bld.AddToy(bld.Root, "Nom pt", nomPointValue);
			singlePointConstruction.SetNominal(nomPointValue);

			// A random Circle geometry is turned into a physical toy and added to the root on its
			// own; it is not linked to the single point construction.
			var nomGeomValue = new Circle();
			nomGeomValue.SetWithRandomData();
			var nomGeomValuePO = MetrologyBuilding.MakePhysicalToyFromGeometryBase(nomGeomValue);
			bld.AddToy(bld.Root, "Extracted Circle", nomGeomValuePO);

			#endregion

			#endregion

			#region make Extracted Point
			// Normalize runs after SetRandom so the direction given to AddPoint has unit length.
			var nCenterPt = new NVector();
			nCenterPt.SetRandom(10);
			var nNormalVec = new NUnitVector();
			nNormalVec.SetRandom(1);
			nNormalVec.Normalize();
			bld.AddPoint(bld.Root, "Extracted Point", nCenterPt, nNormalVec);
			#endregion


			#region Set up Relationship Alignment
			Instrument ra_inst;
			Alignment ra_align;
			// Adds the three-plane relationship alignment; the returned instrument and alignment
			// are not used further here.
			BuildRelationshipAlignmentTest(bld, out ra_inst, out ra_align);
			#endregion

			#region Watch Window
			bld.AddWatchWindowToy(bld.Root.GetToy(), "watch window", new WatchWindowToy());
			#endregion

			#region Drift Check
			// The drift check is created before the arm instrument variable is reassigned below,
			// so it is tied to the arm.
			DriftCheck driftCheck = new DriftCheck();
			bld.AddDriftCheck(bld.Root, "Arm Drift Check", inst, driftCheck);
			List<PointToy> measuredPointData = new List<PointToy>();
			{
				// Each touchstone i gets a matching "meas of i" point equal to the touchstone plus
				// an NFreeVector filled by SetRandom(.01). The PointToy objects in
				// measuredPointData are never added to the tree; only their names and points are
				// used.
				var tsBucket = driftCheck.GetTouchstoneBucket();
				for (int i = 0; i < 6; ++i)
				{
					var value = new NVector();
					value.SetRandom(100);
					var value2 = new NFreeVector();
					value2.SetRandom(.01);
					bld.AddPoint(tsBucket, "Touchstone " + i, value);
					measuredPointData.Add(new PointToy() { Name = "meas of " + i, Point = value + value2 });
				}
				// The cycle is fetched with Last(), which relies on AddMeasurementCycle appending
				// the new cycle at the end of GetMeasurementCycles().
				driftCheck.AddMeasurementCycle($"{driftCheck}-First Pass"); // set measured data so it doesn't need measurement
				var toMeasureGroup = driftCheck.GetMeasurementCycles().Last();
				foreach (var pt in measuredPointData) { bld.AddPoint(toMeasureGroup, pt.Name, pt.Point); }
			}
			#endregion

			#region Auto Measure points
			// inst now refers to the tracker. Earlier uses of inst, such as the feature point
			// observations, the frame alignment and the drift check, keep the arm.
			inst = new Instrument() { Name = "Alrinor 960 Tracker", InterfacePlugInID = "Alrinor_AT960" };
			bld.AddInstrument(bld.Root, inst.Name, inst);

			AutoMeasurePoints autoMeasurePoints = new AutoMeasurePoints();
			bld.AddAutoMeasurePoints(bld.Root, "Tracker Auto Measure", inst, autoMeasurePoints);
			// A fresh list keeps the drift check's points out of the auto-measure cycle.
			measuredPointData = new List<PointToy>();
			{
				var tsBucket = autoMeasurePoints.GetTouchstoneBucket();
				for (int i = 0; i < 6; ++i)
				{
					var value = new NVector();
					value.SetRandom(100);
					var value2 = new NFreeVector();
					value2.SetRandom(.01);
					bld.AddPoint(tsBucket, "Touchstone " + i, value);
					measuredPointData.Add(new PointToy() { Name = "meas of " + i, Point = value + value2 });
				}
				autoMeasurePoints.AddMeasurementCycle($"{autoMeasurePoints}-First Pass"); // set measured data so it doesn't need measurement
				var toMeasureGroup = autoMeasurePoints.GetMeasurementCycles().Last();
				foreach (var pt in measuredPointData) { bld.AddPoint(toMeasureGroup, pt.Name, pt.Point); }
			}
			#endregion

			#region Point Group Dimensions
			// The angle dimension takes the first three feature targets and the length dimension
			// the first two. Both rely on the list holding at least three targets.
			var angledimBucket = (bld.AddConstruction(bld.Root, "Angle Dimension", new DimensionBehaviorAngle()).GetToy() as Construction).GetInputBucket();
			angledimBucket.AddChild(new Cubby(list[0]));
			angledimBucket.AddChild(new Cubby(list[1]));
			angledimBucket.AddChild(new Cubby(list[2]));

			var lendimBucket = (bld.AddConstruction(bld.Root, "Length Dimension", new DimensionBehaviorLength()).GetToy() as Construction).GetInputBucket();
			lendimBucket.AddChild(new Cubby(list[0]));
			lendimBucket.AddChild(new Cubby(list[1]));
			#endregion // Point Group Dimensions

			#region Cloud Bundle Testing
			// Three bundles are nested: B sits in A's scan bucket and C in B's, so a scan in C
			// lies under both clipping planes.
			var cbA = bld.AddCloudBundle(bld.Root.GetToy(), "A", true, false).GetToy() as CloudBundle;
			var cbB = bld.AddCloudBundle(cbA.GetScanBucket(), "B", true, false).GetToy() as CloudBundle;
			var cbC = bld.AddCloudBundle(cbB.GetScanBucket(), "C", true, false).GetToy() as CloudBundle;

			{
				// Both clip planes pass through the origin, with normals -X for A and -Y for B.
				var p1 = new Plane(new NTransform(new NVector(), new NUnitVector(-1, 0, 0)));
				var p2 = new Plane(new NTransform(new NVector(), new NUnitVector(0, -1, 0)));

				bld.AddToy(cbA.GetClippingPlaneBucketOrAdd(), "XClip", new PlaneToy() { BoundedPlaneGeom = new BoundedPlane(p1) });
				bld.AddToy(cbB.GetClippingPlaneBucketOrAdd(), "YClip", new PlaneToy() { BoundedPlaneGeom = new BoundedPlane(p2) });

				var cloudtoy = bld.AddMeasuredPointCloud(cbC.GetScanBucket(), "scan").GetToy() as MeasuredCloudToy;
				// The scan's instrument gets an identity transform, so the scan line's points stay
				// as entered: 100 identical points at (1, 1, 0).
				var instToy = bld.AddInstrument(bld.Root.GetToy(), "instrument", new Instrument()).GetToy() as Instrument;
				instToy.InstTrans.SetIdentity();
				cloudtoy.SetInstrument(instToy);
				var sl = new NScanLine();
				cloudtoy.AddScanLine(sl);
				for (int i = 0; i < 100; ++i) { sl.points.Add(new NPoint(1, 1, 0)); }
			}
			#endregion

			// The self-referencing test nodes are placed under bld.Top, not bld.Root.
			BuildCircularReferenceTestData(bld, bld.Top);
		}

		/// <summary>
		/// Adds one of each main kind of item with little or no data, then the self-referencing
		/// nodes and one toy of every constructible toy type.
		/// </summary>
		public static void BuildLightweightTestBuilding(MetrologyBuilding bld)
		{
			logger.Debug("Building lightweight test buildling.");

			var toy = bld.Root.GetToy();
			// All geometries
			AddAllGeometries(bld.AddNode(toy, "Geometries").GetToy());

			// All constructions
			var cnode = bld.AddNode(toy, "Constructions");
			AddAllConstructions(cnode.GetToy());

			// Feature points
			var inst = new Instrument() { Name = "My Test Instrument", InterfacePlugInID = "Romer_Absolute_Generic_6Axis" };
			bld.AddInstrument(toy, inst.Name, inst);

			var featDatum = bld.AddPointGroup(toy, "Feature Points").GetToy() as PointGroupToy;
			// A single target "P2" with one observation from the test instrument is enough for
			// this build.
			AddTestTarget(bld, featDatum, "P2", NVector.MakeRandom(1), inst);

			// Drift check
			bld.AddDriftCheck(toy, "Drift Check", inst, new DriftCheck());

			// Auto measure
			bld.AddAutoMeasurePoints(toy, "Auto Measure", inst, new AutoMeasurePoints());

			// Alignments
			bld.AddNode(toy, "Alignments");
			// AddAllAlignments receives cnode, so the six alignments are placed under the
			// "Constructions" node next to the constructions; the "Alignments" node made just
			// above stays empty.
			AddAllAlignments(cnode.GetToy());

			// Point Cloud
			bld.AddMeasuredPointCloud(toy, "Point Cloud");

			// Cross Section Analysis
			bld.AddCrossSectionAnalysis(toy, "Cross Section Analysis");

			// Cloud Bundle Testing
			bld.AddCloudBundle(toy, "Cloud Bundle", true, false);

			// Scalebar
			bld.AddScaleBar(toy, "Scale Bar", new ScaleBarToy());

			// Comparison
			bld.AddComparisonToy(toy, "Comparison", new ComparisonToy());

			// Point Group Copier
			bld.AddConstruction(toy, "Point Group Copier", new PointGroupBehavior());

			// Drawing
			bld.AddDrawing(toy, "My Drawing", new DrawingToy());

			// Report
			bld.AddReport(toy, "MyReport");
			// Play list
			bld.AddPlayList(toy, "PlayList", new PlayList());

			// Watch window
			bld.AddWatchWindowToy(toy, "watch window", new WatchWindowToy());

			BuildCircularReferenceTestData(bld, bld.Top);

			// Runs last, adding the "All Toy Types" node under bld.Top.
			AddAllToyTypes(bld);
		}


		public static void BuildTestBuildingWithOneOfEachToy(MetrologyBuilding bld)
		{
			// Only the reflected toy collection and the self-referencing nodes are built, with no
			// random measurement setups.
			AddAllToyTypes(bld);
			BuildCircularReferenceTestData(bld, bld.Top);
		}
		#endregion

		#region helpers
		/// <summary>
		/// Builds a best-fit alignment whose nominal group is the measured group moved by a fixed
		/// rigid transform. When autoMatchRequired is true, the nominal points are created in
		/// shuffled order and their names get an "UNMATCH" suffix, so neither order nor names pair
		/// them with the measured points. It returns the alignment's cubby and passes back the
		/// instrument and both groups.
		/// </summary>
		public static Cubby BuildBestFitAlignmentTest(MetrologyBuilding bld, bool autoMatchRequired, out Instrument alignedInst, out PointGroupToy nomPtGrp, out PointGroupToy measuredPts)
		{
			var destination = bld.Root;
			#region add Best Fit
			var inst = new Instrument() { Name = "Test Instrument", InterfacePlugInID = "Alrinor_AT960" };
			// The instrument object is named "Test Instrument", but it is added to the tree under
			// the name "Laser Radar".
			bld.AddInstrument(destination, "Laser Radar", inst);

			var featDatum = bld.AddPointGroup(destination, "Radar alignment points").GetToy() as PointGroupToy;
			BuildTestPointData(featDatum, inst: inst);

			// Translation (10, 20, 30) with rotation (5, -45, 10) is the known offset between the
			// measured and nominal sets.
			var trans = new NTransform();
			trans.SetTranslation(new NVector(10, 20, 30));
			trans.SetRotation(new NAngleVector(5, -45, 10));

			var nomToy = bld.AddPointGroup(destination, "Nominal Radar alignment points").GetToy() as PointGroupToy;

			// if autoMatchRequired is true, shuffle
			var meds = featDatum.GetAllDescendents(false, false);
			if (autoMatchRequired) { meds.Shuffle(); }

			foreach (var med in meds)
			{
				var pd = med.GetToy() as PointToy;
				if (pd != null)
				{
					// Each nominal is the measured point with trans applied, with no added noise.
					// The measured point (0, 0, 0), for example, would map to the translation (10,
					// 20, 30).
					NVector noisePoint = trans * pd.Point;
					var name = autoMatchRequired ? pd.Name + "UNMATCH" : pd.Name;
					bld.AddPoint(nomToy, name, noisePoint);
				}
			}

			var alignCubby = bld.AddAlignment(destination, "Alignment Best-Fit", inst, new AlignmentBestFit());
			#endregion

			#region Set up alignment

			var laserAlignment = alignCubby.GetToy() as Alignment;
			bld.SetAlignmentActive(laserAlignment, true);

			// OrAdd creates the measured and nominal target slots when they are missing. Each slot
			// gets a single cubby for the whole point group, not one per point.
			var constructionData = laserAlignment.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.MeasuredTargets);
			var lAlignInToy = laserAlignment.GetPrescribedChildsToyOrAdd(def.PrescChildTypeIds.NominalTargets);
			lAlignInToy.AddChild(new Cubby(nomToy));
			constructionData.AddChild(new Cubby(featDatum));

			#endregion
			alignedInst = inst;
			measuredPts = featDatum;
			nomPtGrp = nomToy;
			return alignCubby;
		}

		/// <summary>
		/// Makes two subtrees in which items hold cubbies that point back up the tree or to each
		/// other. Each new reference is reported through OnThingChanged, so change handling in the
		/// building has to cope with loops.
		/// </summary>
		private static void BuildCircularReferenceTestData(MetrologyBuilding bld, Thing destination)
		{
			#region set up circular reference

			// make node1 with a descendant
			{
				var n = bld.AddNode(destination, "node1CircTest").GetToy() as Node;
				// Both constructions use ConeBehavior, even though they are named plane1 and
				// plane2.
				var p1 = bld.AddConstruction(n, "plane1", new ConeBehavior()).GetToy() as Construction;
				var p2 = bld.AddConstruction(n, "plane2", new ConeBehavior()).GetToy() as Construction;

				// The "junk" node sits under plane2 and holds cubbies for plane2 itself and for
				// plane1, so plane2 contains a reference to itself.
				var joinedgedata = bld.AddNode(p2, "junk").GetToy() as Node;

				// put the reference cubbies under data
				joinedgedata.AddChild(new Cubby(p2));
				joinedgedata.AddChild(new Cubby(p1));

				// put the descendent cubbies under the other plane
				var childcubby = new Cubby(p2);
				// plane1's input now holds plane2 while plane2's subtree holds plane1, which
				// closes a loop between the two constructions.
				p1.GetInputBucket().AddChild(childcubby);

				// tell toy its input bucket has changed
				bld.OnThingChanged(childcubby);
			}
			#endregion
			#region set up ripple test
			{
				// A four-level node chain where the deepest node, node4, references all three of
				// its ancestors. A change to node4 can then reach back up to every level above it.
				var n = bld.AddNode(destination, "node1RippleTest").GetToy() as Node;
				var n2 = bld.AddNode(n, "node2").GetToy() as Node;
				var n3 = bld.AddNode(n2, "node3").GetToy() as Node;
				var n4 = bld.AddNode(n3, "node4").GetToy() as Node;

				// put the reference cubbies under data
				var c41 = new Cubby(n);
				var c42 = new Cubby(n2);
				var c43 = new Cubby(n3);

				n4.AddChild(c41);
				n4.AddChild(c42);
				n4.AddChild(c43);

				bld.OnThingChanged(c41);
				bld.OnThingChanged(c42);
				bld.OnThingChanged(c43);
			}
			#endregion
		}

		/// <summary>
		/// This test data builder builds the reference data used to test a rebuilding alignment and the test data.
		/// </summary>
		/// <param name="destination"></param>
		/// <param name="countMin"></param>
		/// <param name="countMax"></param>
		/// <param name="inst"></param>
		public static void BuildTestPointData(Thing destination, int countMin = 4, int countMax = 8, Instrument inst = null)
		{
			// The number of points comes from Globals.Rand.GetInt(countMin, countMax), so it
			// changes on every call.
			int count = Globals.Rand.GetInt(countMin, countMax);
			for (int i = 0; i < count; i++)
			{
				// The two branches are exclusive. With no instrument a plain PointToy "pt i" is
				// made. With an instrument a TargetToy "MeasPt i" is made, and its observations
				// child holds an ObservationXyz whose measurement is set from the target's own
				// point.
				if (inst == null)
				{
					var pd = new PointToy() { Name = "pt " + i.ToString() };
					pd.Point.SetRandom(50);
					var cubby = new Cubby(pd);
					destination.AddChild(cubby);
					// The ?. skips the notification when destination is not yet part of a
					// building.
					destination.GetBuilding()?.OnThingChanged(pd);
				}

				if (inst != null)
				{
					var mpd = new TargetToy() { Name = "MeasPt " + i.ToString() };
					mpd.Point.SetRandom(50);
					var cubby = new Cubby(mpd);
					destination.AddChild(cubby);
					// The observations bucket is fetched or created through the reserved
					// OBSERVATIONS slot before the observation is added to it.
					var measureMlb = mpd.GetPrescribedChildsToyOrAdd((int)TargetReservedCubbyType.OBSERVATIONS);
					var observation = new ObservationXyz() { Name = "meas" + i.ToString() };
					observation.Measurement.Set(mpd.Point);
					measureMlb.AddChild(new Cubby(observation));
					observation.SetInstrument(inst);
					// For targets the building is notified about the observation rather than about
					// the target.
					destination.GetBuilding()?.OnThingChanged(observation);
				}
			}
		}

		/// <summary>
		/// Extension method that adds a target under parent with a single ObservationXyz at the
		/// same point. The offset argument becomes the observation's TargetOffsets, so callers can
		/// pass a probe or projection distance; it defaults to 0.
		/// </summary>
		public static Cubby AddTestTarget(this MetrologyBuilding bld, Thing parent, string name, NVector point, Instrument measInst, double offset = 0)
		{
			// make and add point toy
			var targetToy = new TargetToy() { Name = name, Point = point };
			var targetCubby = bld.AddToy(parent, name, targetToy);

			// add observation bucket
			var obBucket = targetToy.GetObservationBucketOrAdd();

			// add observation
			var ob = new ObservationXyz()
			{
				Name = name,
				Measurement = point,
				Offsets = new TargetOffsets(offset)
			};
			obBucket.AddChild(new Cubby(ob));
			ob.SetInstrument(measInst);

			// update show last meas
			targetToy.ComputationValid = true;
			return targetCubby;
		}

		/// <summary>
		/// Builds an active feature-points (RPS) alignment from five point constructions with fixed
		/// measured and nominal coordinates: Z1 to Z3, C1 and S1. Each construction sits in the
		/// alignment's measurement target and has a vector weight. When frameOfRef is given, it is
		/// wrapped in a FrameToy named "RefFrame" and set as the alignment's frame of reference.
		/// </summary>
		public static Cubby BuildRPSAlignmentTest(MetrologyBuilding bld, NTransform frameOfRef = null)
		{
			var rpsInst = new Instrument() { Name = "Test Instrument", InterfacePlugInID = "Alrinor_AT960" };
			bld.AddInstrument(bld.Root, rpsInst.Name, rpsInst);

			var rpsAlignCubby = bld.AddAlignment(bld.Root, "RPS Alignment", rpsInst, new AlignmentFeaturePoints());
			var rpsAlignment = rpsAlignCubby.GetToy() as Alignment;
			bld.SetAlignmentActive(rpsAlignment, true);

			var rpsMeasurement = rpsAlignment.GetMeasurementTarget();

			#region add frame of reference for xyz alignments
			if (frameOfRef != null)
			{
				var frame = new FrameToy() { Name = "RefFrame" };
				frame.SetFrame(frameOfRef);
				rpsAlignment.SetFrameOfReference(frame);
			}
			#endregion

			#region Add constructions that will be used by the RPS align
			// The three Z points have weights (0, 0, 1) and nominals with normal (0, 0, 1), so
			// only their Z component is weighted.
			var z1Cubby = bld.AddConstruction(rpsMeasurement, "Z1", new PointBehavior());
			var z1Construction = z1Cubby.GetToy() as Construction;
			bld.AddPoint(z1Construction.GetMeasurementTarget(), "Z1 Meas", new NVector(5.9825841410736516, -38.646588071700805, -76.29098674910982));
			z1Construction.SetNominal(new PointToy()
			{
				Name = "Z1 Nominal",
				Point = new NVector(64.30156038773893, 32.03624873572609, -2.2441414311982597),
				Normal = new NUnitVector(0, 0, 1)
			});
			bld.AddWeight(z1Cubby, "Weight", new WeightToyVector
			{
				ComponentWeights = new NVector(0, 0, 1)
			});

			var z2 = bld.AddConstruction(rpsMeasurement, "Z2", new PointBehavior());
			var z2Construction = z2.GetToy() as Construction;
			bld.AddPoint(z2Construction.GetMeasurementTarget(), "Z2 Meas", new NVector(9.388260312751328, -43.43417240717721, -73.51878249244643));
			z2Construction.SetNominal(new PointToy()
			{
				Name = "Z2 Nominal",
				Point = new NVector(61.51518421547948, 37.879914755210464, -2.807167461225919),
				Normal = new NUnitVector(0, 0, 1)
			});
			bld.AddWeight(z2, "Weight", new WeightToyVector
			{
				ComponentWeights = new NVector(0, 0, 1)
			});

			var z3 = bld.AddConstruction(rpsMeasurement, "Z3", new PointBehavior());
			var z3Construction = z3.GetToy() as Construction;
			bld.AddPoint(z3Construction.GetMeasurementTarget(), "Z3 Meas", new NVector(10.337163307544426, -43.82699717463154, -74.33659716996416));
			z3Construction.SetNominal(new PointToy()
			{
				Name = "Z3 Nominal",
				Point = new NVector(62.336027977895355, 38.7005226162401, -3.425518286298698),
				Normal = new NUnitVector(0, 0, 1)
			});
			bld.AddWeight(z3, "Weight", new WeightToyVector
			{
				ComponentWeights = new NVector(0, 0, 1)
			});

			// C1
			var c1 = bld.AddConstruction(rpsMeasurement, "C1", new PointBehavior());
			var c1Construction = c1.GetToy() as Construction;
			bld.AddPoint(c1Construction.GetMeasurementTarget(), "C1 Meas", new NVector(8.525915469774453, -41.24611539395359, -74.5585354406858));
			c1Construction.SetNominal(new PointToy()
			{
				Name = "C1 Nominal",
				Point = new NVector(62.55526992756961, 35.588723231196624, -3.1587008197037405)
			});
			// C1 is weighted (1, 1, 0), using X and Y only, and its nominal has no normal.
			bld.AddWeight(c1, "Weight", new WeightToyVector
			{
				ComponentWeights = new NVector(1, 1, 0)
			});

			// S1
			var s1 = bld.AddConstruction(rpsMeasurement, "S1", new PointBehavior());
			var s1Construction = s1.GetToy() as Construction;
			bld.AddPoint(s1Construction.GetMeasurementTarget(), "S1 Meas", new NVector(9.053110338600664, -43.15031373582025, -72.54592799819594));
			s1Construction.SetNominal(new PointToy()
			{
				Name = "S1 Nominal",
				Point = new NVector(60.53447541968127, 37.48406521667278, -2.660375286466183)
			});
			// S1 is weighted (1, 0, 0), using X only.
			bld.AddWeight(s1, "Weight", new WeightToyVector
			{
				ComponentWeights = new NVector(1, 0, 0)
			});
			#endregion

			return rpsAlignCubby;
		}

		/// <summary>
		/// Builds an active quick-align alignment with a default PlaneToy in its nominal bucket and
		/// six point pairs. Each measured point is its random nominal plus the fixed offset (10, 8,
		/// 3) plus a further MakeRandom(.001) term.
		/// </summary>
		public static Cubby BuildQuickAlignTest(MetrologyBuilding bld)
		{
			var quickAlignInst = new Instrument() { Name = "Quick Align - Test Instrument", InterfacePlugInID = "Alrinor_AT960" };
			bld.AddInstrument(bld.Root, quickAlignInst.Name, quickAlignInst);

			var quickAlignCubby = bld.AddAlignment(bld.Root, "QuickAlign Alignment", quickAlignInst, new AlignmentQuickAlign());
			var quickAlign = quickAlignCubby.GetToy() as Alignment;
			bld.SetAlignmentActive(quickAlign, true);

			var quickAlignMeasurement = quickAlign.GetMeasurementTarget();

			var quickAlignNominal = quickAlign.GetNominalInputBucket();
			bld.AddToy(quickAlignNominal, "nom plane", new PlaneToy());

			var planeOffset = new NVector(10, 8, 3);
			for (int i = 0; i < 6; ++i)
			{
				var nomPoint = NVector.MakeRandom(10, 10, .001);
				var measPoint = nomPoint + planeOffset + NVector.MakeRandom(.001);
				// Pairs are named from 1, so the six pairs are "Pt Pair 1" to "Pt Pair 6".
				var pointCubby = bld.AddConstruction(quickAlignMeasurement, $"Pt Pair {i + 1}", new PointBehavior());
				var pointConstruction = pointCubby.GetToy() as Construction;
				AddTestTarget(bld, pointConstruction.GetMeasurementTarget(), $"Pt Meas {i + 1}", measPoint, quickAlignInst);

				pointConstruction.SetNominal(new PointToy()
				{
					Name = $"Pt Nominal {i + 1}",
					Point = nomPoint,
				});
			}

			return quickAlignCubby;
		}

		/// <summary>
		/// Builds a quick-align test from six point pairs on axis-aligned planes: three with normal
		/// Z, two with normal X and one with normal Y. Each measured point is its nominal moved
		/// 0.25 along the nominal's normal, and the same 0.25 goes into the target's offset.
		/// </summary>
		public static Cubby BuildQuickAlignPointPairTest(MetrologyBuilding bld)
		{
			var quickAlignInst = new Instrument() { Name = "Quick Align - Test Instrument", InterfacePlugInID = "Alrinor_AT960" };
			bld.AddInstrument(bld.Root, quickAlignInst.Name, quickAlignInst);
			// The instrument transform is reset after registration and then overwritten with the
			// translation and rotation below, after the alignment has been created.
			quickAlignInst.InstTrans.SetIdentity();

			var quickAlignBehavior = new AlignmentQuickAlign();
			var quickAlignCubby = bld.AddAlignment(bld.Root, "QuickAlign Alignment", quickAlignInst, quickAlignBehavior);
			var quickAlign = quickAlignCubby.GetToy() as Alignment;
			bld.SetAlignmentActive(quickAlign, true);

			var quickAlignMeasurement = quickAlign.GetMeasurementTarget();

			#region set instrument for drama
			quickAlignInst.InstTrans.SetTranslation(new NVector(1000, -400, 91));
			quickAlignInst.InstTrans.SetRotation(new NAngleVector(-180, -90, 32));
			#endregion

			var projectionDisplacement = 0.25;
			quickAlignBehavior.TypedSettings.AllowPointNormalNominalsInsteadOfProjection = true; // set up quickalign to do the correct offset projection for these examples

			#region Z plane 1
			var z1Nom = new NVector(1, 1, 1);
			var z1Normal = new NUnitVector(0, 0, 1);
			// For Z plane 1 the nominal (1, 1, 1) plus normal (0, 0, 1) times 0.25 gives the
			// measured point (1, 1, 1.25).
			var z1Meas = z1Nom.MakeCopy() + z1Normal * projectionDisplacement;
			var z1PointCubby = bld.AddConstruction(quickAlignMeasurement, $"Z plane 1", new PointBehavior());
			var z1PointConstruction = z1PointCubby.GetToy() as Construction;
			AddTestTarget(bld, z1PointConstruction.GetMeasurementTarget(), "Pt", z1Meas, quickAlignInst, projectionDisplacement);
			z1PointConstruction.SetNominal(new PointToy()
			{
				Name = "Nominal",
				Point = z1Nom,
				Normal = z1Normal,
			});
			#endregion

			#region Z plane 2
			var z2Nom = new NVector(0, 1, 1);
			var z2Normal = new NUnitVector(0, 0, 1);
			var z2Meas = z2Nom.MakeCopy() + z2Normal * projectionDisplacement;
			var z2PointCubby = bld.AddConstruction(quickAlignMeasurement, $"Z plane 2", new PointBehavior());
			var z2PointConstruction = z2PointCubby.GetToy() as Construction;
			AddTestTarget(bld, z2PointConstruction.GetMeasurementTarget(), "Pt", z2Meas, quickAlignInst, projectionDisplacement);
			z2PointConstruction.SetNominal(new PointToy()
			{
				Name = "Nominal",
				Point = z2Nom,
				Normal = z2Normal,
			});
			#endregion

			#region Z plane 3
			var z3Nom = new NVector(1, 0, 1);
			var z3Normal = new NUnitVector(0, 0, 1);
			var z3Meas = z3Nom.MakeCopy() + z3Normal * projectionDisplacement;
			var z3PointCubby = bld.AddConstruction(quickAlignMeasurement, $"Z plane 3", new PointBehavior());
			var z3PointConstruction = z3PointCubby.GetToy() as Construction;
			AddTestTarget(bld, z3PointConstruction.GetMeasurementTarget(), "Pt", z3Meas, quickAlignInst, projectionDisplacement);
			z3PointConstruction.SetNominal(new PointToy()
			{
				Name = "Nominal",
				Point = z3Nom,
				Normal = z3Normal,
			});
			#endregion

			#region X plane 1
			var x1Nom = new NVector(1, 1, -1);
			var x1Normal = new NUnitVector(1, 0, 0);
			// For X plane 1 the nominal (1, 1, -1) plus (1, 0, 0) times 0.25 gives the measured
			// point (1.25, 1, -1).
			var x1Meas = x1Nom.MakeCopy() + x1Normal * projectionDisplacement;
			var x1PointCubby = bld.AddConstruction(quickAlignMeasurement, $"X plane 1", new PointBehavior());
			var x1PointConstruction = x1PointCubby.GetToy() as Construction;
			AddTestTarget(bld, x1PointConstruction.GetMeasurementTarget(), "Pt", x1Meas, quickAlignInst, projectionDisplacement);
			x1PointConstruction.SetNominal(new PointToy()
			{
				Name = "Nominal",
				Point = x1Nom,
				Normal = x1Normal,
			});
			#endregion

			#region X plane 2
			var x2Nom = new NVector(1, -1, -1);
			var x2Normal = new NUnitVector(1, 0, 0);
			var x2Meas = x2Nom.MakeCopy() + x2Normal * projectionDisplacement;
			var x2PointCubby = bld.AddConstruction(quickAlignMeasurement, $"X plane 2", new PointBehavior());
			var x2PointConstruction = x2PointCubby.GetToy() as Construction;
			AddTestTarget(bld, x2PointConstruction.GetMeasurementTarget(), "Pt", x2Meas, quickAlignInst, projectionDisplacement);
			x2PointConstruction.SetNominal(new PointToy()
			{
				Name = "Nominal",
				Point = x2Nom,
				Normal = x2Normal,
			});
			#endregion

			#region Y plane 1
			var y1Nom = new NVector(-1, 1, 1);
			var y1Normal = new NUnitVector(0, 1, 0);
			// For Y plane 1 the nominal (-1, 1, 1) plus (0, 1, 0) times 0.25 gives the measured
			// point (-1, 1.25, 1).
			var y1Meas = y1Nom.MakeCopy() + y1Normal * projectionDisplacement;
			var y1PointCubby = bld.AddConstruction(quickAlignMeasurement, $"Y plane 1", new PointBehavior());
			var y1PointConstruction = y1PointCubby.GetToy() as Construction;
			AddTestTarget(bld, y1PointConstruction.GetMeasurementTarget(), "Pt", y1Meas, quickAlignInst, projectionDisplacement);
			y1PointConstruction.SetNominal(new PointToy()
			{
				Name = "Nominal",
				Point = y1Nom,
				Normal = y1Normal,
			});
			#endregion

			return quickAlignCubby;
		}
		/// <summary>
		/// Same setup as the point-pair test but with six fixed nominal and measured pairs, a 0.75
		/// offset and an identity instrument transform. The two lists are paired by index.
		/// </summary>
		public static Cubby BuildQuickAlignPointPairTestRealData(MetrologyBuilding bld)
		{
			var quickAlignInst = new Instrument() { Name = "Quick Align - Test Instrument", InterfacePlugInID = "Alrinor_AT960" };
			bld.AddInstrument(bld.Root, quickAlignInst.Name, quickAlignInst);
			quickAlignInst.InstTrans.SetIdentity();

			var quickAlignBehavior = new AlignmentQuickAlign();
			var quickAlignCubby = bld.AddAlignment(bld.Root, "QuickAlign Alignment", quickAlignInst, quickAlignBehavior);
			var quickAlign = quickAlignCubby.GetToy() as Alignment;
			bld.SetAlignmentActive(quickAlign, true);

			var quickAlignMeasurement = quickAlign.GetMeasurementTarget();

			var projectionDisplacement = 0.75;
			quickAlignBehavior.TypedSettings.AllowPointNormalNominalsInsteadOfProjection = true; // set up quickalign to do the correct offset projection for these examples

			var nominals = new List<PointAndNormal>();
			var measured = new List<NVector>();

			nominals.Add(new PointAndNormal(
			new NVector(65.4146006905321, 9.08912683124436, 0.000333232053890242),
			new NUnitVector(-1.44158685798802E-05, 5.86490397803231E-05, 0.999999998176237)));
			measured.Add(new NVector(160.76712, 156.58767, -270.849241));

			nominals.Add(new PointAndNormal(
			new NVector(77.3430630351013, 34.3510136184204, 0.000482460834973608),
			new NUnitVector(-6.37371161921441E-05, 7.57865755713393E-05, 0.999999995096987)));
			measured.Add(new NVector(136.99416, 136.645093, -270.836063));

			nominals.Add(new PointAndNormal(
			new NVector(15.0231499565198, 43.6660866899492, 3.06135916616768E-09),
			new NUnitVector(3.47135459154866E-15, 2.77282192704296E-15, 1)));
			measured.Add(new NVector(169.124462, 102.011728, -270.836635));

			nominals.Add(new PointAndNormal(
			new NVector(2.27646523853764E-09, 10.9903106129332, -6.81631154245406),
			new NUnitVector(-1, 8.31723684633462E-11, -7.99849921745156E-12)));
			measured.Add(new NVector(177.060897, 82.272899, -274.031469));

			nominals.Add(new PointAndNormal(
			new NVector(1.8881110008806E-09, 6.19516270847635, -8.18000288069561),
			new NUnitVector(-1, 8.31723684633462E-11, -7.99849921745156E-12)));
			measured.Add(new NVector(186.785283, 82.333684, -274.030534));

			nominals.Add(new PointAndNormal(
			new NVector(41.1618631987758, 2.51202436629683E-09, -8.19790961754552),
			new NUnitVector(6.59613812309354E-17, -1, -5.96865268457776E-17)));
			measured.Add(new NVector(192.429013, 88.185641, -274.02748));

			// The loop counts measured points and indexes nominals with the same i, so both lists
			// must stay the same length. Constructions are named from 0, as "pt 0" to "pt 5".
			for (int i = 0; i < measured.Count; i++)
			{
				var nomPt = nominals[i];
				var measPt = measured[i];
				var pointCubby = bld.AddConstruction(quickAlignMeasurement, $"pt {i}", new PointBehavior());
				var construction = pointCubby.GetToy() as Construction;
				AddTestTarget(bld, construction.GetMeasurementTarget(), "Pt", measPt, quickAlignInst, projectionDisplacement);
				construction.SetNominal(new PointToy()
				{
					Name = "Nominal",
					Point = nomPt.point,
					Normal = nomPt.normal,
				});
			}

			return quickAlignCubby;
		}


		/// <summary>
		/// Builds an active relationship alignment from three comparisons. Each compares three
		/// measured points with a plane through the origin: normal X, then Y, then Z. Every point
		/// lies on its plane, since for example pt1_1 (0, 1.1, 0) has x = 0. The third comparison
		/// gets a weight of 2.
		/// </summary>
		public static void BuildRelationshipAlignmentTest(MetrologyBuilding bld, out Instrument inst, out Alignment alignToy)
		{
			inst = new Instrument() { Name = "Relationship Align - Test Instrument", InterfacePlugInID = "Alrinor_AT960" };
			bld.AddInstrument(bld.Root, inst.Name, inst);

			var behavior = new AlignmentRelationship();
			var cubby = bld.AddAlignment(bld.Root, "Relationship Alignment", inst, behavior);
			alignToy = cubby.GetToy() as Alignment;
			bld.SetAlignmentActive(alignToy, true);

			// The relationships slot is read without the OrAdd form.
			var alignmentData = alignToy.GetPrescribedChildsToy(def.PrescChildTypeIds.Relationships);

			// ComparisonToy 1 
			ComparisonToy comparison1 = new ComparisonToy();
			bld.AddComparisonToy(bld.Root, "Pts to plane 1 ", comparison1);
			PlaneToy refPlane1 = new PlaneToy();
			bld.AddToy(bld.Root, "plane1", refPlane1);
			comparison1.GetReferenceBucket().AddChild(new Cubby(refPlane1));

			var comp1InBucket = comparison1.GetInputBucket();
			bld.AddMeasurement(comp1InBucket, "pt1_1", new ObservationXyz() { Measurement = new NVector(0, 1.1, 0) }, inst);
			bld.AddMeasurement(comp1InBucket, "pt1_2", new ObservationXyz() { Measurement = new NVector(0, 0, 1.1) }, inst);
			bld.AddMeasurement(comp1InBucket, "pt1_3", new ObservationXyz() { Measurement = new NVector(0, 1.1, 1.1) }, inst);

			// The plane's coefficients are set after its measurements are added; only the plane
			// geometry changes here.
			refPlane1.BoundedPlaneGeom.SetFromCoefficients(new NUnitVector(1, 0, 0), 0);

			// ComparisonToy 2 
			ComparisonToy comparison2 = new ComparisonToy();
			bld.AddComparisonToy(bld.Root, "Pts to plane 2 ", comparison2);
			PlaneToy refPlane2 = new PlaneToy();
			bld.AddToy(bld.Root, "plane2", refPlane2);
			comparison2.GetReferenceBucket().AddChild(new Cubby(refPlane2));

			var comp2InBucket = comparison2.GetInputBucket();
			bld.AddMeasurement(comp2InBucket, "pt2_1", new ObservationXyz() { Measurement = new NVector(1.3, 0, 0) }, inst);
			bld.AddMeasurement(comp2InBucket, "pt2_2", new ObservationXyz() { Measurement = new NVector(1.3, 0, 1.3) }, inst);
			bld.AddMeasurement(comp2InBucket, "pt2_3", new ObservationXyz() { Measurement = new NVector(0, 0, 1.3) }, inst);

			refPlane2.BoundedPlaneGeom.SetFromCoefficients(new NUnitVector(0, 1, 0), 0);

			// ComparisonToy 3 
			ComparisonToy comparison3 = new ComparisonToy();
			bld.AddComparisonToy(bld.Root, "Pts to plane 3 ", comparison3);
			PlaneToy refPlane3 = new PlaneToy();
			bld.AddToy(bld.Root, "plane3", refPlane3);
			comparison3.GetReferenceBucket().AddChild(new Cubby(refPlane3));

			var comp3InBucket = comparison3.GetInputBucket();
			bld.AddMeasurement(comp3InBucket, "pt3_1", new ObservationXyz() { Measurement = new NVector(1, 0, 0) }, inst);
			bld.AddMeasurement(comp3InBucket, "pt3_2", new ObservationXyz() { Measurement = new NVector(0, 1, 0) }, inst);
			bld.AddMeasurement(comp3InBucket, "pt3_3", new ObservationXyz() { Measurement = new NVector(1, 1, 0) }, inst);

			refPlane3.BoundedPlaneGeom.SetFromCoefficients(new NUnitVector(0, 0, 1), 0);

			// The comparisons are registered in the relationships slot only after all three are
			// built, and the weight is attached to the third comparison's cubby.
			alignmentData.AddChild(new Cubby(comparison1));
			alignmentData.AddChild(new Cubby(comparison2));
			var comp3 = new Cubby(comparison3);
			alignmentData.AddChild(comp3);
			bld.AddWeight(comp3, "Weight", new WeightToyVector(2));

			// The alignment is notified once, after all relationships and the weight are in place.
			alignToy.OnThingChanged();
		}

		/// <summary>
		/// Like the relationship test, but plane 3 is shared by two comparisons of unequal size:
		/// three points at z = -0.1 and thirty at z = +0.1, the latter being ten repeats of three
		/// points with repeated names. Counting points equally, the mean z offset is (3 × -0.1 + 30
		/// × 0.1) / 33 ≈ 0.082; counting the two comparisons equally, it is 0. No explicit weights
		/// are added.
		/// </summary>
		public static void BuildRelationshipAlignmentNormalizedWeightingTest(MetrologyBuilding bld, out Instrument inst, out Alignment alignToy)
		{
			inst = new Instrument() { Name = "Relationship Align - Test Instrument", InterfacePlugInID = "Alrinor_AT960" };
			bld.AddInstrument(bld.Root, inst.Name, inst);

			var behavior = new AlignmentRelationship();
			var cubby = bld.AddAlignment(bld.Root, "Relationship Alignment", inst, behavior);
			alignToy = cubby.GetToy() as Alignment;
			bld.SetAlignmentActive(alignToy, true);

			var alignmentData = alignToy.GetPrescribedChildsToy(def.PrescChildTypeIds.Relationships);

			// ComparisonToy 1 
			var comparison1 = new ComparisonToy();
			bld.AddComparisonToy(bld.Root, "Pts to plane 1 ", comparison1);
			var refPlane1 = new PlaneToy();
			bld.AddToy(bld.Root, "plane1", refPlane1);
			comparison1.GetReferenceBucket().AddChild(new Cubby(refPlane1));

			var comp1InBucket = comparison1.GetInputBucket();
			bld.AddMeasurement(comp1InBucket, "pt1_1", new ObservationXyz() { Measurement = new NVector(0, 1.1, 0) }, inst);
			bld.AddMeasurement(comp1InBucket, "pt1_2", new ObservationXyz() { Measurement = new NVector(0, 0, 1.1) }, inst);
			bld.AddMeasurement(comp1InBucket, "pt1_3", new ObservationXyz() { Measurement = new NVector(0, 1.1, 1.1) }, inst);

			refPlane1.BoundedPlaneGeom.SetFromCoefficients(new NUnitVector(1, 0, 0), 0);

			// ComparisonToy 2 
			var comparison2 = new ComparisonToy();
			bld.AddComparisonToy(bld.Root, "Pts to plane 2 ", comparison2);
			var refPlane2 = new PlaneToy();
			bld.AddToy(bld.Root, "plane2", refPlane2);
			comparison2.GetReferenceBucket().AddChild(new Cubby(refPlane2));

			var comp2InBucket = comparison2.GetInputBucket();
			bld.AddMeasurement(comp2InBucket, "pt2_1", new ObservationXyz() { Measurement = new NVector(1.3, 0, 0) }, inst);
			bld.AddMeasurement(comp2InBucket, "pt2_2", new ObservationXyz() { Measurement = new NVector(1.3, 0, 1.3) }, inst);
			bld.AddMeasurement(comp2InBucket, "pt2_3", new ObservationXyz() { Measurement = new NVector(0, 0, 1.3) }, inst);

			refPlane2.BoundedPlaneGeom.SetFromCoefficients(new NUnitVector(0, 1, 0), 0);

			// ComparisonToy 3 
			{
				var refPlane3 = new PlaneToy();
				// Here the plane geometry is set before the plane is added, unlike the first two
				// comparisons.
				refPlane3.BoundedPlaneGeom.SetFromCoefficients(new NUnitVector(0, 0, 1), 0);
				bld.AddToy(bld.Root, "plane3", refPlane3);

				var comparison3InBucket = new ComparisonToy();
				bld.AddComparisonToy(bld.Root, "Pts to plane 3 ", comparison3InBucket);
				comparison3InBucket.GetReferenceBucket().AddChild(new Cubby(refPlane3));
				var off1 = -.1;
				var in1Bucket = comparison3InBucket.GetInputBucket();
				bld.AddMeasurement(in1Bucket, "pt3_1", new ObservationXyz() { Measurement = new NVector(1, 0, off1) }, inst);
				bld.AddMeasurement(in1Bucket, "pt3_2", new ObservationXyz() { Measurement = new NVector(0, 1, off1) }, inst);
				bld.AddMeasurement(in1Bucket, "pt3_3", new ObservationXyz() { Measurement = new NVector(1, 1, off1) }, inst);

				var comparison4InBucket = new ComparisonToy();
				bld.AddComparisonToy(bld.Root, "Many Pts to plane 3 ", comparison4InBucket);
				comparison4InBucket.GetReferenceBucket().AddChild(new Cubby(refPlane3));

				var off2 = .1;
				var repeats = 10;
				var in2Bucket = comparison4InBucket.GetInputBucket();
				// The names pt4_1 to pt4_3 repeat on every pass, so the bucket ends with thirty
				// measurements under only three distinct names.
				for (int cnt = 0; cnt < repeats; cnt++)
				{
					bld.AddMeasurement(in2Bucket, "pt4_1", new ObservationXyz() { Measurement = new NVector(1, 0, off2) }, inst);
					bld.AddMeasurement(in2Bucket, "pt4_2", new ObservationXyz() { Measurement = new NVector(0, 1, off2) }, inst);
					bld.AddMeasurement(in2Bucket, "pt4_3", new ObservationXyz() { Measurement = new NVector(1, 1, off2) }, inst);
				}
				alignmentData.AddChild(new Cubby(comparison1));
				alignmentData.AddChild(new Cubby(comparison2));
				alignmentData.AddChild(new Cubby(comparison3InBucket));
				alignmentData.AddChild(new Cubby(comparison4InBucket));
				alignToy.OnThingChanged();
			}
		}
		#endregion

		#region Build Toy Collections
		/// <summary>
		/// Creates a "Geometries" node under parent, holding eleven geometry toys with random data.
		/// The node and toys are attached directly with AddChild rather than through building
		/// methods.
		/// </summary>
		public static void AddAllGeometries(Thing parent)
		{
			var nodedata = new Node() { Name = "Geometries" };
			parent.AddChild(new Cubby(nodedata));

			{
				var cToy = new CircleToy() { Name = "Circle 1" };
				cToy.CircleGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(cToy));
			}
			{
				var lToy = new LineToy() { Name = "Line 45" };
				lToy.LineGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(lToy));
			}
			{
				var pToy = new PlaneToy() { Name = "Plane - projection" };
				pToy.BoundedPlaneGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(pToy));
			}
			{
				var cToy = new CylinderToy() { Name = "Cylinder Segment" };
				cToy.CylinderGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(cToy));
			}
			{
				var sgToy = new SphereToy() { Name = "Sphere - tooling ball3" };
				sgToy.SphereGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(sgToy));
			}
			{
				var pgToy = new ParaboloidToy() { Name = "Paraboloid - sat dish" };
				pgToy.ParaboloidGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(pgToy));
			}
			{
				var cgToy = new ConeToy() { Name = "Cone - ice cream" };
				cgToy.ConeGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(cgToy));
			}
			{
				var skToy = new SlotToy() { Name = "Slot Machine" };
				skToy.SlotGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(skToy));
			}
			{
				var eToy = new EllipseToy() { Name = "Ellipse - rarely used" };
				eToy.EllipseGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(eToy));
			}
			{
				var tToy = new TorusToy() { Name = "Torus" };
				tToy.TorusGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(tToy));
			}
			{
				var aToy = new ArcToy() { Name = "Arc" };
				aToy.ArcGeom.SetWithRandomData();
				nodedata.AddChild(new Cubby(aToy));
			}
		}

		public static void AddAllConstructions(Thing parent)
		{
			// Makes one Construction for each of the sixteen behaviors listed, named with the
			// behavior's full type name.
			foreach (var construction in new List<ConstructionBehavior>()
			{
				new AutoFeatureBehavior(),
				new CircleBehavior(),
				new ConeBehavior(),
				new CylinderBehavior(),
				new DimensionBehaviorAngle(),
				new DimensionBehaviorLength(),
				new EllipseBehavior(),
				new FrameWizardBehavior(),
				new LineBehavior(),
				new ParaboloidBehavior(),
				new PlaneBehavior(),
				new PointBehavior(),
				new PointGroupBehavior(),
				new SphereBehavior(),
				new SlotBehavior(),
				new TorusBehavior(),
			})
			{
				var few = new Construction(construction) { Name = construction.GetType().ToString() };
				// MakeRequiredChildren runs after the construction is attached to parent.
				parent.AddChildAugmentToyNameIfNeeded(new Cubby(few));
				few.MakeRequiredChildren();
			}
		}

		/// <summary>
		/// Same pattern as AddAllConstructions, for the six alignment behaviors listed.
		/// </summary>
		public static void AddAllAlignments(Thing parent)
		{
			var behaviors = new List<AlignmentBehavior>();
			behaviors.Add(new AlignmentBestFit());
			behaviors.Add(new AlignmentCloudToCADOrMesh());
			behaviors.Add(new AlignmentFeaturePoints());
			behaviors.Add(new AlignmentFrameToFrame());
			behaviors.Add(new AlignmentQuickAlign());
			behaviors.Add(new AlignmentRelationship());

			foreach (var behavior in behaviors)
			{
				var alignment = new Alignment(behavior)
				{
					Name = behavior.GetType().ToString()
				};
				parent.AddChildAugmentToyNameIfNeeded(new Cubby(alignment));
				alignment.MakeRequiredChildren();
			}
		}
		#endregion

		public static IEnumerable<Type> GetAllToyTypes()
		{
			// Only exported types in the assembly that defines Construction are considered;
			// abstract types, interfaces among them, are left out. The types are ordered by short
			// Name, and Distinct keeps that order.
			return typeof(Construction)
				.GetTypeInfo()
				.Assembly.ExportedTypes
				.Where((t) => !t.IsAbstract && typeof(Toy).IsAssignableFrom(t))
				.OrderBy((t) => t.Name)
				.Distinct();
		}

		/// <summary>
		/// Creates a node named AllToyTypesNodeName under bld.Top holding one default instance of
		/// each toy type found by reflection, named after its type, and returns that node's cubby.
		/// </summary>
		public static Cubby AddAllToyTypes(MetrologyBuilding bld)
		{
			var top = bld.Top;
			var topCubby = bld.AddNode(top, AllToyTypesNodeName);
			var nodeData = topCubby.GetToy();

			var toyTypes = GetAllToyTypes();

			// GetConstructors lists public instance constructors, so only types with a public
			// parameterless constructor are tried.
			foreach (var givenType in toyTypes.Where((t) => t.GetConstructors().Any((c) => c.GetParameters().Length == 0)))
			{
				Toy result = null;
				// A MissingMethodException counts as a failed creation; the type is logged and
				// skipped.
				try { result = Activator.CreateInstance(givenType) as Toy; }
				catch (MissingMethodException) { result = null; }

				if (result == null)
				{
					logger.Debug($"--Could not make toy of type: {givenType}");
					continue;
				}

				result.Name = givenType.Name;
				// The toy is attached before MakeRequiredChildren runs, and that call only happens
				// for toys that are MetrologyBuildingToy instances.
				nodeData.AddChild(new Cubby(result));
				(result as MetrologyBuildingToy)?.MakeRequiredChildren();
			}
			return topCubby;
		}
		#endregion

		#region Fields
		/// <summary>
		/// Shared by all methods for debug messages, including the skipped toy types.
		/// </summary>
		static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MetrologyBuildingTestDataBuilder");
		#endregion
	}
}
