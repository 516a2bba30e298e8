/*
 * Builds the Face objects that describe a tracker tool's target geometry: one main reflector of
 * radius 10 and a set of LED markers of radius 5, each placed by a fixed Transform relative to its
 * face. AlrinorTMac and AlrinorTScan call the matching Create method once per face while building
 * a new tool, passing their model manager as the factory, and add the returned face to their Faces
 * list. The fixed layouts set IsEditable to false. CreateReflectorFace and CreateTFace set it to
 * true for faces the caller goes on to adjust. Each call asks the factory for its own Face and
 * FaceReflector instances and fills them in before returning.
 */
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Primitives;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Tools.Tracker.Alrinor
{
    /// <summary>
    /// Factory for creating Alrinor faces, used to get the default locations/primitives while still allowing editing of the reflector(s)
    /// </summary>
    public static class FaceFactory
    {
        /// <summary>
        /// Radius given to the main Reflector of every face built here.
        /// </summary>
        private const double _reflectorRadius = 10.0;
        /// <summary>
        /// Radius given to every LED marker, half the reflector radius.
        /// </summary>
        private const double _ledRadius = 5.0;
        /// <summary>
        /// Creates an empty face for custom reflector placement
        /// </summary>
        /// <param name="modelFactory">Model factory for new
        /// <see cref="IModelFactory"/></param>
        /// <param name="index">Index of the face</param>
        public static Face CreateReflectorFace(IModelFactory modelFactory, int index)
        {
            // Relies on the factory returning a Face whose Reflector and Leds are already set,
            // since their members are written without null checks; the same holds in every method
            // below.
            var ret = modelFactory.Create<Face>();
            // The index is stored as given, with no range check; no name is set and no LEDs are
            // added, so the caller places any markers itself.
            ret.FaceIndex = index;
            ret.IsEditable = true;
            ret.Transform = Transform.Identity;
            // The reflector sits at the face origin, and the face itself has an identity
            // transform.
            ret.Reflector.Radius = _reflectorRadius;
            ret.Reflector.Transform = Transform.Identity;
            return ret;
        }

        /// <summary>
        /// Creates a T-Probe face, used by the <see cref="AlrinorT"/>
        /// </summary>
        public static Face CreateTProbeFace(IModelFactory modelFactory)
        {
            var ret = modelFactory.Create<Face>();
            // Fixed single face, so the index is 0 and the name is "Face 1".
            ret.FaceIndex = 0;
            ret.IsEditable = false;
            ret.Name = "Face 1";

            // The face Transform is left as the factory created it, unlike the other fixed faces,
            // which each set one explicitly.
            ret.Reflector.Radius = _reflectorRadius;
            ret.Reflector.Transform = Transform.Identity;

            // The ten LEDs form mirror pairs across x = 0: r1/r6 at x ±28, y -96.5; r2/r5 at x
            // ±57, y 19.7; r3/r4 at x ±28, y 103.5. r7 to r10 sit on x = 0 at y -61.5, -26.5, 33.5
            // and 68.5.
            var r1 = modelFactory.Create<FaceReflector>();
            r1.Radius = _ledRadius;
            r1.Transform = Transform.Create(28.0, -96.5, -42.65, 0, 0, 0);

            var r2 = modelFactory.Create<FaceReflector>();
            r2.Radius = _ledRadius;
            r2.Transform = Transform.Create(57.0, 19.700000000000003, 45.099999999999994, 0, 0, 0);

            var r3 = modelFactory.Create<FaceReflector>();
            r3.Radius = _ledRadius;
            r3.Transform = Transform.Create(28.0, 103.5, -42.65, 0, 0, 0);

            var r4 = modelFactory.Create<FaceReflector>();
            r4.Radius = _ledRadius;
            r4.Transform = Transform.Create(-28.0, 103.5, -42.65, 0, 0, 0);

            var r5 = modelFactory.Create<FaceReflector>();
            r5.Radius = _ledRadius;
            r5.Transform = Transform.Create(-57.0, 19.700000000000003, 45.099999999999994, 0, 0, 0);

            var r6 = modelFactory.Create<FaceReflector>();
            r6.Radius = _ledRadius;
            r6.Transform = Transform.Create(-28.0, -96.5, -42.65, 0, 0, 0);

            var r7 = modelFactory.Create<FaceReflector>();
            r7.Radius = _ledRadius;
            r7.Transform = Transform.Create(0, -61.5, -13.95, 0, 0, 0);

            var r8 = modelFactory.Create<FaceReflector>();
            r8.Radius = _ledRadius;
            r8.Transform = Transform.Create(0, -26.5, -1.4500000000000028, 0, 0, 0);

            var r9 = modelFactory.Create<FaceReflector>();
            r9.Radius = _ledRadius;
            r9.Transform = Transform.Create(0, 33.5, -1.4500000000000028, 0, 0, 0);

            var r10 = modelFactory.Create<FaceReflector>();
            r10.Radius = _ledRadius;
            r10.Transform = Transform.Create(0, 68.5, -13.95, 0, 0, 0);

            // Array order sets the LED order in the list, with r1 first.
            ret.Leds.AddRange(new[] { r1,  r2, r3, r4, r5, r6, r7, r8, r9, r10 });
            return ret;
        }

        /// <summary>
        /// Creates a T-Mac face, used by the <see cref="AlrinorTMac"/>
        /// </summary>
        public static Face CreateTMacIFace(IModelFactory modelFactory)
        {
            var ret = modelFactory.Create<Face>();
            ret.FaceIndex = 0;
            ret.IsEditable = false;
            ret.Name = "Face 1";

            // The face is offset to (0, -78, -111.5) from the tool and turned PI/2 on the first
            // angle.
            ret.Transform = Transform.Create(0, -78.000, -111.500, System.Math.PI / 2.0, 0, 0);

            ret.Reflector.Radius = _reflectorRadius;
            ret.Reflector.Transform = Transform.Identity;

            // Every LED here has a partner with x and y both negated and the same z, a half turn
            // about z: r1 (-39.5, 105) maps to r5 (39.5, -105), r2 to r6, r3 to r7, r4 to r8 and
            // r9 to r10.
            var r1 = modelFactory.Create<FaceReflector>();
            r1.Radius = _ledRadius;
            r1.Transform = Transform.Create(-39.500, 105.000, -79.200, 0, 0, 0);

            var r2 = modelFactory.Create<FaceReflector>();
            r2.Radius = _ledRadius;
            r2.Transform = Transform.Create(-49.000, 26.000, 36.800, 0, 0, 0);

            var r3 = modelFactory.Create<FaceReflector>();
            r3.Radius = _ledRadius;
            r3.Transform = Transform.Create(-53.500, -30.800, -13.200, 0, 0, 0);

            var r4 = modelFactory.Create<FaceReflector>();
            r4.Radius = _ledRadius;
            r4.Transform = Transform.Create(-39.500, -105.000, -79.200, 0, 0, 0);

            var r5 = modelFactory.Create<FaceReflector>();
            r5.Radius = _ledRadius;
            r5.Transform = Transform.Create(39.500, -105.000, -79.200, 0, 0, 0);

            var r6 = modelFactory.Create<FaceReflector>();
            r6.Radius = _ledRadius;
            r6.Transform = Transform.Create(49.000, -26.000, 36.800, 0, 0, 0);

            var r7 = modelFactory.Create<FaceReflector>();
            r7.Radius = _ledRadius;
            r7.Transform = Transform.Create(53.500, 30.800, -13.200, 0, 0, 0);

            var r8 = modelFactory.Create<FaceReflector>();
            r8.Radius = _ledRadius;
            r8.Transform = Transform.Create(39.500, 105.000, -79.200, 0, 0, 0);

            var r9 = modelFactory.Create<FaceReflector>();
            r9.Radius = _ledRadius;
            r9.Transform = Transform.Create(0.000, 30.800, -13.200, 0, 0, 0);

            var r10 = modelFactory.Create<FaceReflector>();
            r10.Radius = _ledRadius;
            r10.Transform = Transform.Create(0.000, -30.800, -13.200, 0, 0, 0);

            // Ten LEDs in r1 to r10 order, matching the T-Probe face's count.
            ret.Leds.AddRange(new[] { r1, r2, r3, r4, r5, r6, r7, r8, r9, r10 });
            return ret;
        }

        /// <summary>
        /// Creates a T-Scan face 1, used by the <see cref="AlrinorTScan"/>
        /// </summary>
        public static Face CreateTScanFace1(IModelFactory modelFactory)
        {
            var ret = modelFactory.Create<Face>();
            // The four T-Scan faces take FaceIndex 0 to 3, each named "Face" plus index + 1.
            ret.FaceIndex = 0;
            ret.IsEditable = false;
            ret.Name = "Face 1";

            // Faces 1 and 4 mirror each other: face 4 uses x -43.9 and second angle -PI/2 where
            // this face uses 43.9 and PI/2.
            ret.Transform = Transform.Create(43.900, -35.650, -205.550, 0, System.Math.PI / 2.0, 0);

            ret.Reflector.Radius = _reflectorRadius;
            ret.Reflector.Transform = Transform.Identity;

            // Seven LEDs; the same-numbered LED in CreateTScanFace4 has x negated, e.g. r1 at x
            // -71.317 here and 71.317 there.
            var r1 = modelFactory.Create<FaceReflector>();
            r1.Radius = _ledRadius;
            r1.Transform = Transform.Create(-71.317, -51.411, -16.300, 0, 0, 0);

            var r2 = modelFactory.Create<FaceReflector>();
            r2.Radius = _ledRadius;
            r2.Transform = Transform.Create(-53.013, 52.285, 4.700, 0, 0, 0);

            var r3 = modelFactory.Create<FaceReflector>();
            r3.Radius = _ledRadius;
            r3.Transform = Transform.Create(-36.134, 93.939, -37.050, 0, 0, 0);

            var r4 = modelFactory.Create<FaceReflector>();
            r4.Radius = _ledRadius;
            r4.Transform = Transform.Create(54.869, 93.939, -37.050, 0, 0, 0);

            var r5 = modelFactory.Create<FaceReflector>();
            r5.Radius = _ledRadius;
            r5.Transform = Transform.Create(65.842, 52.529, 24.700, 0, 0, 0);

            var r6 = modelFactory.Create<FaceReflector>();
            r6.Radius = _ledRadius;
            r6.Transform = Transform.Create(65.177, -74.073, 24.700, 0, 0, 0);

            var r7 = modelFactory.Create<FaceReflector>();
            r7.Radius = _ledRadius;
            r7.Transform = Transform.Create(109.748, 19.315, -37.050, 0, 0, 0);

            // Seven LEDs per T-Scan face, against ten on the T-Probe and T-Mac faces.
            ret.Leds.AddRange(new[] { r1, r2, r3, r4, r5, r6, r7 });
            return ret;
        }

        /// <summary>
        /// Creates a T-Scan face 2, used by the <see cref="AlrinorTScan"/>
        /// </summary>
        public static Face CreateTScanFace2(IModelFactory modelFactory)
        {
            var ret = modelFactory.Create<Face>();
            ret.FaceIndex = 1;
            ret.IsEditable = false;
            ret.Name = "Face 2";

            // Turned PI/2 on the first angle and PI on the third, unlike faces 1 and 4, which turn
            // only on the second angle.
            ret.Transform = Transform.Create(0.000, 40.887, -214.498, System.Math.PI / 2.0, 0, System.Math.PI);

            ret.Reflector.Radius = _reflectorRadius;
            ret.Reflector.Transform = Transform.Identity;

            // This layout is symmetric across x = 0: r1/r5 at x ±42, r2/r4 at x ±62, and r3, r6,
            // r7 on x = 0, with r6 and r7 at y ±45.746.
            var r1 = modelFactory.Create<FaceReflector>();
            r1.Radius = _ledRadius;
            r1.Transform = Transform.Create(-42.000, 62.342, -17.351, 0, 0, 0);

            var r2 = modelFactory.Create<FaceReflector>();
            r2.Radius = _ledRadius;
            r2.Transform = Transform.Create(-62.000, -56.513, -17.107, 0, 0, 0);

            var r3 = modelFactory.Create<FaceReflector>();
            r3.Radius = _ledRadius;
            r3.Transform = Transform.Create(0, -104.774, -49.916, 0, 0, 0);

            var r4 = modelFactory.Create<FaceReflector>();
            r4.Radius = _ledRadius;
            r4.Transform = Transform.Create(62.000, -56.513, -17.107, 0, 0, 0);

            var r5 = modelFactory.Create<FaceReflector>();
            r5.Radius = _ledRadius;
            r5.Transform = Transform.Create(42.000, 62.342, -17.351, 0, 0, 0);

            var r6 = modelFactory.Create<FaceReflector>();
            r6.Radius = _ledRadius;
            r6.Transform = Transform.Create(0, 45.746, 24.048, 0, 0, 0);

            var r7 = modelFactory.Create<FaceReflector>();
            r7.Radius = _ledRadius;
            r7.Transform = Transform.Create(0, -45.746, 24.048, 0, 0, 0);

            ret.Leds.AddRange(new[] { r1, r2, r3, r4, r5, r6, r7 });
            return ret;
        }

        /// <summary>
        /// Creates a T-Scan face 3, used by the <see cref="AlrinorTScan"/>
        /// </summary>
        public static Face CreateTScanFace3(IModelFactory modelFactory)
        {
            var ret = modelFactory.Create<Face>();
            ret.FaceIndex = 2;
            ret.IsEditable = false;
            ret.Name = "Face 3";

            // Face 3 is a half turn (PI) on the second axis.
            ret.Transform = Transform.Create(0, -48.537, -301.552, 0, System.Math.PI, 0);

            ret.Reflector.Radius = _reflectorRadius;
            ret.Reflector.Transform = Transform.Identity;

            // Pairs here mirror across y = 0 instead: r1/r5 at x -62, y ±60.827 and r2/r4 at x 62,
            // y ±65.777. r6 and r7 lie on y = 0, and r3 at y 106.909 has no partner.
            var r1 = modelFactory.Create<FaceReflector>();
            r1.Radius = _ledRadius;
            r1.Transform = Transform.Create(-62.000, 60.827, -23.539, 0, 0, 0);

            var r2 = modelFactory.Create<FaceReflector>();
            r2.Radius = _ledRadius;
            r2.Transform = Transform.Create(62.000, 65.777, -23.569, 0, 0, 0);

            var r3 = modelFactory.Create<FaceReflector>();
            r3.Radius = _ledRadius;
            r3.Transform = Transform.Create(0, 106.909, -34.773, 0, 0, 0);

            var r4 = modelFactory.Create<FaceReflector>();
            r4.Radius = _ledRadius;
            r4.Transform = Transform.Create(62.000, -65.777, -23.569, 0, 0, 0);

            var r5 = modelFactory.Create<FaceReflector>();
            r5.Radius = _ledRadius;
            r5.Transform = Transform.Create(-62.000, -60.827, -23.539, 0, 0, 0);

            var r6 = modelFactory.Create<FaceReflector>();
            r6.Radius = _ledRadius;
            r6.Transform = Transform.Create(33.865, 0, 25.22, 0, 0, 0);

            var r7 = modelFactory.Create<FaceReflector>();
            r7.Radius = _ledRadius;
            r7.Transform = Transform.Create(-22.159, 0, -13.973, 0, 0, 0);

            ret.Leds.AddRange(new[] { r1, r2, r3, r4, r5, r6, r7 });
            return ret;
        }

        /// <summary>
        /// Creates a T-Scan face 4, used by the <see cref="AlrinorTScan"/>
        /// </summary>
        public static Face CreateTScanFace4(IModelFactory modelFactory)
        {
            var ret = modelFactory.Create<Face>();
            ret.FaceIndex = 3;
            ret.IsEditable = false;
            ret.Name = "Face 4";

            // Mirror of CreateTScanFace1 across x = 0; an edit to one of these two faces leaves
            // the other unchanged, so the pair stays mirrored only if both are edited together.
            ret.Transform = Transform.Create(-43.900, -35.650, -205.550, 0, -System.Math.PI / 2.0, 0);

            ret.Reflector.Radius = _reflectorRadius;
            ret.Reflector.Transform = Transform.Identity;

            // Each LED is the same-numbered face-1 LED with x negated, e.g. r7 at x -109.748 here
            // against 109.748 there.
            var r1 = modelFactory.Create<FaceReflector>();
            r1.Radius = _ledRadius;
            r1.Transform = Transform.Create(71.317, -51.411, -16.300, 0, 0, 0);

            var r2 = modelFactory.Create<FaceReflector>();
            r2.Radius = _ledRadius;
            r2.Transform = Transform.Create(53.013, 52.285, 4.700, 0, 0, 0);

            var r3 = modelFactory.Create<FaceReflector>();
            r3.Radius = _ledRadius;
            r3.Transform = Transform.Create(36.134, 93.939, -37.050, 0, 0, 0);

            var r4 = modelFactory.Create<FaceReflector>();
            r4.Radius = _ledRadius;
            r4.Transform = Transform.Create(-54.869, 93.939, -37.050, 0, 0, 0);

            var r5 = modelFactory.Create<FaceReflector>();
            r5.Radius = _ledRadius;
            r5.Transform = Transform.Create(-65.842, 52.529, 24.700, 0, 0, 0);

            var r6 = modelFactory.Create<FaceReflector>();
            r6.Radius = _ledRadius;
            r6.Transform = Transform.Create(-65.177, -74.073, 24.700, 0, 0, 0);

            var r7 = modelFactory.Create<FaceReflector>();
            r7.Radius = _ledRadius;
            r7.Transform = Transform.Create(-109.748, 19.315, -37.050, 0, 0, 0);

            ret.Leds.AddRange(new[] { r1, r2, r3, r4, r5, r6, r7 });
            return ret;
        }

        /// <summary>
        /// Same as using <code>Transform.Create(0, -81.5, -43.25, 90 * (System.Math.PI / 180.0), 0, 0)</code>
        /// </summary>
        public static Transform TProbeTipOffset { get; } = Transform.Create(0, -81.5, -43.25, (System.Math.PI / 2.0), 0, 0);

        /// <summary>
        /// Creates a T face
        /// </summary>
        public static Face CreateTFace(IModelFactory modelFactory, int index)
        {
            var ret = modelFactory.Create<Face>();
            // Unlike the other methods, this face carries its own system CAD primitive, created
            // through the same factory.
            ret.Primitives.Add(modelFactory.CreateSystemCAD(Backend.Model.Interfaces.SystemCadNames.Alrinor_TFrame));
            ret.FaceIndex = index;
            ret.IsEditable = true;
            // The name is one-based while FaceIndex is zero-based: index 2 gives "Face 3".
            ret.Name = string.Format("Face {0}", index + 1);
            // The face is editable and has identity transforms on both itself and its reflector,
            // so the caller positions it.
            ret.Transform = Transform.Identity;

            ret.Reflector.Radius = _reflectorRadius;
            ret.Reflector.Transform = Transform.Identity;

            // Seven LEDs; only r2 and r4 form a mirror pair, at x ±47, y 30, z 40, and the rest
            // follow no symmetry.
            var r1 = modelFactory.Create<FaceReflector>();
            r1.Radius = _ledRadius;
            r1.Transform = Transform.Create(100.5, 0, -60, 0, 0, 0);

            var r2 = modelFactory.Create<FaceReflector>();
            r2.Radius = _ledRadius;
            r2.Transform = Transform.Create(47, 30, 40, 0, 0, 0);

            var r3 = modelFactory.Create<FaceReflector>();
            r3.Radius = _ledRadius;
            r3.Transform = Transform.Create(6, 83.5, -60, 0, 0, 0);

            var r4 = modelFactory.Create<FaceReflector>();
            r4.Radius = _ledRadius;
            r4.Transform = Transform.Create(-47, 30, 40, 0, 0, 0);

            var r5 = modelFactory.Create<FaceReflector>();
            r5.Radius = _ledRadius;
            r5.Transform = Transform.Create(-100, 83.5, -60, 0, 0, 0);

            var r6 = modelFactory.Create<FaceReflector>();
            r6.Radius = _ledRadius;
            r6.Transform = Transform.Create(-100, -83, -10.4, 0, 0, 0);

            var r7 = modelFactory.Create<FaceReflector>();
            r7.Radius = _ledRadius;
            r7.Transform = Transform.Create(30, -83, 40, 0, 0, 0);

            // All seven LEDs are added in one call after they are configured, in r1 to r7 order.
            ret.Leds.AddRange(new[] { r1, r2, r3, r4, r5, r6, r7 });
            return ret;
        }
    }
}
