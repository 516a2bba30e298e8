using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Meshing;
using GARSALIA.NRKRSHExt;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;
using ZalviRio.Scanner;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GARSALIA.Reshaper.Common
{
  /// <summary>
  /// Static conversions between the application's mesh and cloud types and the geometry kernel.
  /// Nothing here holds state; each call builds its own kernel objects.
  /// </summary>
  public class Operations
  {
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Operations");

    /// <summary>
    /// Returns null when the mesh is null, has no faces or has fewer than 3 vertices, when
    /// CreateMesh throws, or when it yields no polyhedra.
    /// </summary>
    public static IMGPolyhedron ConvertNMeshToPoly(NMesh mesh, CancellationTokenSource cancelToken = null)
    {
      // Construct MGPolyhedron
      IMGPolyhedron poly = null;
      if (mesh != null && mesh.GetNumFaces() >= 1 && mesh.Vertices.Count >= 3)
      {
        // convert the NMesh into an API-type polyhedron
        // first, construct an array of 3-tuple points and an array of 3-tuple indexed face integers
        MGPointT<double>[] points = new MGPointT<double>[mesh.Vertices.Count];

        int NFaces = mesh.GetNumFaces();
        // Three indices per face, against the four slots per face in NMesh.Faces. For example, 10
        // faces take 40 source ints and 30 destination indices.
        uint[] faces = new uint[NFaces * 3];

        for (int i = 0; i < mesh.Vertices.Count; i++)
        {
          points[i] = new MGPointT<double>(mesh.Vertices[i].x, mesh.Vertices[i].y, mesh.Vertices[i].z);
        }

        for (int i = 0; i < NFaces; i++)
        {
          // NMesh.Faces stores each face as a count followed by that many vertex indices, so a
          // triangle takes 4 slots: 3, a, b, c.
          int ni = 4 * i; // This NMesh triangle face index
          int di = 3 * i; // The destination triangle face index
          // Faces whose count is not 3 are skipped. Their three destination slots stay 0, which
          // gives a degenerate triangle on vertex 0. The fixed stride of 4 also assumes every face
          // is a triangle.
          if (mesh.Faces[ni] == 3) // Save some time not checking for cases where faces might be N-sided...
          {
            faces[di] = (uint)mesh.Faces[ni + 1];
            faces[di + 1] = (uint)mesh.Faces[ni + 2];
            faces[di + 2] = (uint)mesh.Faces[ni + 3];
          }
        }

        // construct the polyhedron from the two point and face arrays
        IList<IMGPolyhedron> rshPolys = new List<IMGPolyhedron>();
        // One handler serves both the CreateMesh and AddCompound steps, so its progress is reset
        // between them.
        var progTh = new RSProgressCancelHandler(cancelToken, "ConvertNMeshToPoly", 10.0, false);
        MGPolyhedronStatic mgps = new MGPolyhedronStatic();
        try
        {
          // The face count passed here must match faces.Length / 3. Any exception is logged and
          // turned into a null result.
          rshPolys = mgps.CreateMesh(points, (uint)mesh.Vertices.Count, faces, (uint)mesh.GetNumFaces(), 1u, progTh.GetThermometer());
        }
        catch (Exception e)
        {
          logger.Error($"CAUGHT: ConvertNMeshToPoly::mgps.CreateMesh: {e}");
          return null;
        }
        // CreateMesh can return an empty list without throwing, and that is treated as a failure
        // too.
        if (!rshPolys.HasElements())
        {
          return null;
        }

        poly = new MGPolyhedron();
        progTh.ResetProgress();
        // Merges every polyhedron CreateMesh returned into a single polyhedron.
        poly.AddCompound(rshPolys, 1, progTh.GetThermometer());
        // performance bottleneck for writing
        poly.NormalCompressedUpdate(6);
      }
      return poly;
    }

    /// Fills a mesh from the provided polyhedron.
    public static bool ConvertPolyToNMesh(IMGPolyhedron Poly, ref NValueMesh Mesh, bool GetValues = false)
    {
      if (Poly == null)
      {
        return false;
      }

      Stopwatch functionTimer = Stopwatch.StartNew();
      Stopwatch subFunctionTimer = Stopwatch.StartNew();
      // Fails before allocating. Vertices, normals and faces are appended to the existing mesh, so
      // the caller should pass an empty mesh unless appending is wanted.
      if (Mesh == null)
      {
        return false;
      }
      var NVerticies = Poly.GetVertexNumber();
      var NFacesTripple = Poly.GetTriangleNumber();
      // GetDisplayTables fills flat xyz triples: 3 doubles per vertex, 3 floats per normal and 3
      // indices per triangle.
      double[] points = new double[NVerticies * 3];
      float[] normals = new float[NVerticies * 3];
      uint[] faces = new uint[NFacesTripple * 3];
      logger.Debug($"(RSH)             Allocate Storage {subFunctionTimer.Elapsed}");

      subFunctionTimer.Restart();
      // Normals are refreshed before GetDisplayTables so that the normal table it returns is
      // current.
      Poly.NormalCompressedUpdate(6);
      Poly.GetDisplayTables(points, normals, faces, null, null); // Retrieves the vertex coordinates and the normals, and a map for Triangles
      logger.Debug($"(RSH)             Get Data {subFunctionTimer.Elapsed}");

      subFunctionTimer.Restart();
      // The vertex count is read again here. It has to match the count used to size the buffers
      // above, or the loop runs past the end of the arrays.
      uint NVertices = Poly.GetVertexNumber();
      for (uint i = 0; i < NVertices; i++)
      {
        var ti = 3 * i;
        NPoint pt = new NPoint();
        NVector normal = new NVector();
        pt.x = points[ti];
        pt.y = points[ti + 1];
        pt.z = points[ti + 2];
        var ni = 3 * i;
        normal.x = normals[ni];
        normal.y = normals[ni + 1];
        normal.z = normals[ni + 2];
        Mesh.Vertices.Add(pt);
        Mesh.Normals.Add(normal);
      }

      if (GetValues)
      {
        // The list is pre-sized to the vertex count with zeros so the kernel call can write one
        // value per vertex.
        List<double> scores = new List<double>((int)NVertices);
        scores.AddRange(Enumerable.Repeat(0.0, (int)NVertices));
        double Max = 0;
        double Min = 0;
        new GARSALIAExt().GetDeviationValuesVrtx(Poly, scores, ref Max, ref Min);

        // Values are replaced only when one score per vertex came back. Otherwise Mesh.Values
        // keeps whatever it held before.
        if (scores.Count == Mesh.Vertices.Count)
        {
          Mesh.Values = scores;
        }

        // Any magnitude above 1e9 is treated as a sentinel for "no deviation" and becomes NaN. If
        // Mesh.Values is null, this loop throws.
        for (int i = 0; i < Mesh.Values.Count; i++)
        {
          if (Math.Abs(Mesh.Values[i]) > 1.0E+9)
          {
            Mesh.Values[i] = double.NaN;
          }
        }
      }

      uint faceIndex = 0;
      // Each triangle is written in the NMesh form 3, a, b, c, the inverse of the layout
      // ConvertNMeshToPoly reads.
      while (faceIndex < (Poly.GetTriangleNumber() * 3))
      {
        Mesh.Faces.Add(3);
        Mesh.Faces.Add((int)faces[faceIndex]);
        Mesh.Faces.Add((int)faces[faceIndex + 1]);
        Mesh.Faces.Add((int)faces[faceIndex + 2]);
        faceIndex += 3;
      }

      logger.Debug($"(RSH)             Store Data {subFunctionTimer.Elapsed}");
      subFunctionTimer.Restart();
      logger.Trace("(RSH) ConvertPolyToNMesh() END " + functionTimer.Elapsed.ToString());

      return true;
    }

    /// Function which takes a scanned point cloud and fills a RS Cloud with its stripes
    public static bool ConvertNScannedPointCloudToGCloudWihStripes(NScannedPointCloud NSPC, ref MGCloud RSCloud)
    {
      // Clouds without stripe data are rejected.
      if (!NSPC.HasStripeData())
      {
        logger.Error("Error: For now all clouds must have stripe data for conversion to Grid");
        return false;
      }

      // RSCloud is a ref parameter, so the cloud built below replaces the caller's argument.
      RSCloud = new MGCloud();

      foreach (NScanLine line in NSPC.Lines)
      {
        if (line != null && line.points.Count >= 1)
        {
          NUnitVector direction = line.scannerFrame.GetZAxis();
          // The sensor direction is the negated Z axis of the scanner frame, the same convention
          // every stripe conversion here uses.
          direction.Reverse(); // convert OpenGRS direction use into RSC sensor direction, which goes opposite the OpenGRS Z-axis
          NVector translation = line.scannerFrame.GetTranslation();
          int numPointsInLine = line.points.Count;
          double[] linePoints = new double[numPointsInLine * 3];
          // NewStripe sets the stripe's direction and origin. The AddStripe call that follows
          // supplies the points as packed xyz triples.
          RSCloud.NewStripe("",
            new MGVectorT<double>(direction.x, direction.y, direction.z),
            new MGPointT<double>(translation.x, translation.y, translation.z));
          int iter = 0;
          foreach (NPoint pt in line.points)
          {
            linePoints[iter++] = pt.x;
            linePoints[iter++] = pt.y;
            linePoints[iter++] = pt.z;
          }
          RSCloud.AddStripe(linePoints, numPointsInLine);
        }
      }

      return true;
    }

    /// Function which takes a scanned point cloud and returns filtered stripes
    public static bool ConvertNScannedPointCloudToFilteredStripeArray(NScannedPointCloud NSPC, MeshCreationGridSettings GOpts, out IList<IMStripeData> FilteredStripeArray, CancellationTokenSource cancelToken)
    {
      FilteredStripeArray = null;
      if (!NSPC.HasStripeData())
      {
        logger.Error("Error: For now all clouds must have stripe data for conversion to Grid");
        return false;
      }

      // stripeFilterAll smooths massively, to capture all areas of the space so the result can be used
      // to locate all sections of the Grid that should be filled by the hole filler
      MStripeFilter stripeFilterAll = new MStripeFilter();
      // Every filter distance scales with the grid size. For example, GridSize 0.5 gives max
      // length 1.5, basis distance 2.5 and, with smoothing on, a smoothing basis of 0.5 and a
      // deviation of 0.05.
      double AllFilterMaxLength = GOpts.GridSize * 3.0;
      double AllFilterBasisDistance = GOpts.GridSize * 5.0;
      double AllFilterSmoothingBasisDistance = 0;
      double AllFilterSmoothingDeviation = 0;
      if (GOpts.SmoothStripes)
      {
        AllFilterSmoothingBasisDistance = GOpts.GridSize * 1.0;
        AllFilterSmoothingDeviation = GOpts.GridSize / 10.0;
      }
      double AllMinPointSpacing = GOpts.GridSize;
      uint AllMaxChainLength = 11;
      stripeFilterAll.Init(AllFilterMaxLength, 5, 0, 0,
                AllFilterSmoothingBasisDistance, AllFilterSmoothingDeviation, AllMinPointSpacing, AllMaxChainLength,
                AllFilterBasisDistance, 0);

      // This is a fixed-size array indexed by line, so the parallel writes below never share a
      // slot and the stripe order matches NSPC.Lines. Null entries mark empty, skipped or failed
      // lines.
      IList<IMStripeData> LocalFilteredStripeArray = new IMStripeData[NSPC.Lines.Count];
      var po = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };

      // stripeFilterAll is shared by every worker, so FilterStripe has to tolerate being called
      // concurrently.
      Parallel.For(0, NSPC.Lines.Count, po, m =>
      {
        var line = NSPC.Lines[m];
        if (line == null || line.points.Count < 1)
        {
          LocalFilteredStripeArray[m] = null;
          return;
        }
        // Cancellation throws OperationCanceledException inside Parallel.For. The caller sees it
        // wrapped in an AggregateException.
        if (cancelToken != null) { cancelToken.Token.ThrowIfCancellationRequested(); }
        NUnitVector direction = line.scannerFrame.GetZAxis();
        direction.Reverse(); // convert OpenGRS direction use into RSC sensor direction, which goes opposite the OpenGRS Z-axis
        NVector translation = line.scannerFrame.GetTranslation();
        int numPointsInLine = line.points.Count;

        IMStripeData filteredStripe = new MStripeData();
        filteredStripe.SetNumberOfPoints((uint)numPointsInLine, 1);
        filteredStripe.SetSensorPosition(new MGPointT<double>(translation.x, translation.y, translation.z));
        filteredStripe.SetSensorDirection(new MGVectorT<double>(direction.x, direction.y, direction.z));
        // The packet covers point indices 0 to n-1. Empty lines return early above, so n-1 never
        // underflows.
        var sspan = filteredStripe.SetPacket(0, 0, (uint)(numPointsInLine - 1));
        var uli = (MULongIndex)0;
        foreach (var pt in line.points)
        {
          sspan[uli] = new MGPointT<double>(pt.x, pt.y, pt.z);
          uli += 1;
        }

        LocalFilteredStripeArray[m] = new MStripeData();
        // A filter error leaves a null entry rather than failing the whole conversion.
        if (stripeFilterAll.FilterStripe(filteredStripe, LocalFilteredStripeArray[m]) != MStripeFilter.MFTErrorCodes.MF_NO_ERROR)
        {
          LocalFilteredStripeArray[m] = null;
        }
      });

      FilteredStripeArray = LocalFilteredStripeArray; // because c# can't do ref to an array element
      return true;
    }

    /// Function which takes a scanned point cloud, filters its stripes and adds them to the grid manager
    public static bool AddNScannedPointCloudToMiniGridManager(NScannedPointCloud NSPC,
      MeshCreationGridSettings GOpts,
      IMIGridTable meshGridManager, CancellationTokenSource cancelToken)
    {
      IList<IMStripeData> FilteredStripeArray;
      // Stops with false only when the cloud has no stripe data. Stripes that failed filtering
      // arrive as null entries and are skipped later.
      if (!ConvertNScannedPointCloudToFilteredStripeArray(NSPC, GOpts, out FilteredStripeArray, cancelToken))
      {
        return false;
      }

      if (!AddFilteredStripeArrayToGridManager(FilteredStripeArray, meshGridManager, cancelToken))
      {
        return false;
      }
      return true;
    }

    /// Function which adds filtered stripes to the grid manager
    public static bool AddFilteredStripeArrayToGridManager(IList<IMStripeData> FilteredStripeArray,
      IMIGridTable meshGridManager, CancellationTokenSource cancelToken)
    {
      // Add all verified stripes to the grid
      for (int stripeIndex = 0; stripeIndex < FilteredStripeArray.Count; stripeIndex++)
      {
        if (cancelToken != null) { cancelToken.Token.ThrowIfCancellationRequested(); }

        // Null entries and stripes with fewer than 4 points are skipped.
        if (FilteredStripeArray[stripeIndex] == null || FilteredStripeArray[stripeIndex].GetNumberOfPoints() < 4)
        {
          continue; // Smoothing can eliminate too many points in an Edge stripe
        }
        double minOverlap = 0.5;
        MGridStripeInsertion insertRet = meshGridManager.IsCompatible(FilteredStripeArray[stripeIndex], minOverlap);

        // The stripe is reversed in place and stays reversed in the caller's list.
        if (insertRet == MGridStripeInsertion.MG_STRIPE_INSERT_REVERSE)
        { // reverse the stripe and try again
          FilteredStripeArray[stripeIndex].Reverse();
          insertRet = meshGridManager.IsCompatible(FilteredStripeArray[stripeIndex], minOverlap);
        }

        if (insertRet != MGridStripeInsertion.MG_STRIPE_INSERT_FAIL)
        {
          if (insertRet == MGridStripeInsertion.MG_STRIPE_INSERT_CONTINUE_LEFT
            || insertRet == MGridStripeInsertion.MG_STRIPE_INSERT_CONTINUE_RIGHT
            || insertRet == MGridStripeInsertion.MG_STRIPE_INSERT_NEW_MESH)
          {
            // Conditions have changed; the successful result of the last stripes can no longer be guarenteed.
            // check for mesh soundness -- if gaps are found, push some older stripes into the collector 
            meshGridManager.ValidateCurrentGrid();
            meshGridManager.MergeCurrentGrid();
            // Re-adds up to 20 of the preceding stripes after the merge. Near the start there are
            // fewer, for example only 5 at index 5. Entries in that range may be null or may have
            // been rejected earlier.
            int rewindDistance = Math.Min(20, stripeIndex); // may or may not exist
            for (int i = 0; i < rewindDistance; i++) // attempt to re-add older stripes
            {
              meshGridManager.AddStripe(FilteredStripeArray[stripeIndex - rewindDistance + i]);
            }
          }
          meshGridManager.AddStripe(FilteredStripeArray[stripeIndex]);
        }
      }

      // A final validate and merge commits the stripes added since the last merge.
      meshGridManager.ValidateCurrentGrid();
      meshGridManager.MergeCurrentGrid();
      return true;
    }

    /// Function which takes polys and returns associated points and normals
    public static bool ConvertPolyToNPointsAndNormals(IMGPolyhedron Poly, IList<NPoint> OutPoints, IList<NVector> OutPointNormals, IList<float> OptScores)
    {
      if (Poly == null)
      {
        return false;
      }

      // OutPointNormals is not checked and must be non-null.
      if (OutPoints == null)
      {
        return false;
      }

      var NVerticies = Poly.GetVertexNumber();
      var NFacesTripple = Poly.GetTriangleNumber();
      double[] points = new double[NVerticies * 3];
      float[] normals = new float[NVerticies * 3];
      uint[] faces = new uint[NFacesTripple * 3];

      Poly.NormalCompressedUpdate(6);
      Poly.GetDisplayTables(points, normals, faces, null, null); // Retrieves the vertex coordinates and the normals, and a map for Triangles

      for (uint i = 0; i < Poly.GetVertexNumber(); i++)
      {
        uint ti = 3 * i;
        NPoint pt = new NPoint();
        NVector normal = new NVector();
        pt.x = points[ti];
        pt.y = points[ti + 1];
        pt.z = points[ti + 2];
        uint ni = 3 * i;
        normal.x = normals[ni];
        normal.y = normals[ni + 1];
        normal.z = normals[ni + 2];
        OutPoints.Add(pt);
        OutPointNormals.Add(normal);
      }

      GARSALIAExt ext = new GARSALIAExt();
      var scoreList = new List<float>();

      // OptScores may be null; when given, it is filled in place like OutPoints.
      if (ext.GetScoreGlobalVrtx(Poly, scoreList) == 0 && OptScores != null)
      {
        foreach (float score in scoreList)
        {
          OptScores.Add(score);
        }
      }

      return true;
    }

    /// Function which takes a single-stripe SW-editable scanned point cloud and returns filtered stripes
    public static bool ConvertNScannedPointCloudToFilteredAndEdgeCloud(
      NScannedPointCloud NSPC,       // input
      ScanPassAccumulatorOptions SPAO,
      int beginStripe,
      int endStripe,
      IMGCloud FilteredCloud,        // output
      IMGCloud EdgeCloud)          // output
    {
      // This is the old MiniGrid-style. There are currently issues with directing the SW stripe filter to actually remove isolated points.
      Stopwatch functionTimer = Stopwatch.StartNew();
      // Without stripe data, the unfiltered points are added to both of the caller's clouds.
      if (!NSPC.HasStripeData())
      {
        // All clouds must have stripe data for conversion to grid. When loading PLY clouds or earlier files, that isn't guarenteed.
        // Solution: Return a PointList instead
        MGCloud allPoints = ConvertNPointListToGCloud(NSPC.GetAllPoints());
        FilteredCloud.Append(allPoints);
        EdgeCloud.Append(allPoints);
        return true;
      }

      double FilterMaxLength = 0; // Create a stripe ignoring this. Everything else falls to zero in that case, and the chain length is ignored if zero. 
      if (SPAO.StripeFilterUsesIncidentAngleLimit)
      {
        // The angle limit in degrees is converted to radians. For example, 60 degrees becomes
        // about 1.047. Zero disables the limit.
        FilterMaxLength = SPAO.StripeFilterIncidentAngleLimit * (Math.PI / 180.0); // from cos[0-(PI/2)]
      }

      double FilterSmoothingBasisDistance = 0;
      double FilterSmoothingDeviation = 0;
      double MinPointSpacing = 0.04; // 0.02 was pretty good, 0.04 is better for now. dupSpacing *2 is a good rule of thumb
      if (SPAO.StripeFilterSmoothes)
      {
        FilterSmoothingBasisDistance = SPAO.StripeFilterSmoothingBasisDistance;
        FilterSmoothingDeviation = SPAO.StripeFilterSmoothingDeviation;
      }

      MStripeFilter stripeFilterAll = new MStripeFilter(); // stripeFilterAll smooths massively, to show all areas of the space
      MStripeFilter stripeFilterEdge = new MStripeFilter();   // stripeFilterEdge removes smoothing, leaving edge finding to the incident angle and desired point spacing.

      // Target a good point spacing with minimum doubles and duplicates. Steep incident angles are allowed.
      // Spacing can be as low as 0.010mm without unavoidable error.
      // Smooth spacing of 0.f <= ? <= 0.04f, surface variation of 0.x?f <= ? <= 0.x?f, max length == 100, max chain length = 15
      uint AllMaxChainLength = 10;
      // Example: a smallest hole of 2.0 gives a spacing of 0.5.
      double MedPointSpacing = SPAO.SmallestHoleInPart / 4;
      stripeFilterAll.Init(MedPointSpacing, AllMaxChainLength, 0, FilterMaxLength,
                FilterSmoothingBasisDistance, FilterSmoothingDeviation, MinPointSpacing * 5, 11,
                MinPointSpacing, 0);

      // A minChainLength of zero is specifically important here.
      uint EdgeMaxChainLength = 0;
      stripeFilterEdge.Init(MedPointSpacing, EdgeMaxChainLength, 0, FilterMaxLength,
                FilterSmoothingBasisDistance / 2, FilterSmoothingDeviation, 9999.0, 0,
                MinPointSpacing / 4, 0);

      // Out-of-range bounds fall back to the whole cloud: begin becomes 0 and end becomes the last
      // line.
      if (beginStripe < 0 || beginStripe > NSPC.Lines.Count - 1) { beginStripe = 0; }
      if (endStripe < 0 || endStripe > NSPC.Lines.Count - 1) { endStripe = NSPC.Lines.Count - 1; }

      for (int m = beginStripe; m <= endStripe; ++m)
      {
        NScanLine line = NSPC.Lines[m];
        if (line != null && line.points.Count >= 1)
        {
          const string name = "";
          NUnitVector direction = line.scannerFrame.GetZAxis();
          direction.Reverse(); // convert OpenGRS direction use into RSC sensor direction, which goes opposite the OpenGRS Z-axis
          NVector translation = line.scannerFrame.GetTranslation();
          int numPointsInLine = line.points.Count;
          double[] linePoints = new double[numPointsInLine * 3];

          var po = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };
          // Each index writes its own triple, so the parallel fill never collides.
          Parallel.For(0, line.points.Count, po, j =>
          {
            var idx = j * 3;
            linePoints[idx] = line.points[j].x;
            linePoints[idx + 1] = line.points[j].y;
            linePoints[idx + 2] = line.points[j].z;
          });

          // Output buffers hold 5 times the input triples, headroom for filters that can add
          // points.
          int filterStride = numPointsInLine * 3 * 5;
          uint linePointsNum = (uint)numPointsInLine;
          double[] filteredStripePts = new double[filterStride];
          uint filteredStripePtsActualTriple = 0;
          uint edgeStripePtsNum = (uint)numPointsInLine;
          double[] edgeStripePts = new double[filterStride]; // this has to be at least as big as the source, but for safety we'll give it some padding
          uint edgeStripePtsActualTriple = 0;
          var geomRef = new double[3];
          geomRef[0] = direction.x;
          geomRef[1] = direction.y;
          geomRef[2] = direction.z;

          // Create 2 stripes of the same input data, one intended to completely cover the surfaces, the other to leave edges unsmoothed.
          try
          {
            // linePointsNum is both the input count and the output count, so it holds the filtered
            // count after this call.
            var err = stripeFilterAll.FilterStripe(linePoints,
                                          linePointsNum,
                                          filteredStripePts,
                                          ref linePointsNum,
                                          null,
                                          ref filteredStripePtsActualTriple,
                                          geomRef);
            // On a filter error or an empty result, the raw line is used so the stripe still
            // appears in the output.
            if (err != MStripeFilter.MFTErrorCodes.MF_NO_ERROR || linePointsNum == 0)
            {
              logger.Trace($"$    Stripe Filter Error in Face calculation - num of LinePts = {numPointsInLine}");
              filteredStripePts = linePoints;
              linePointsNum = (uint)numPointsInLine;
            }
            FilteredCloud.NewStripe(name, new MGVectorT<double>(direction.x, direction.y, direction.z),
                                          new MGPointT<double>(translation.x, translation.y, translation.z));
            FilteredCloud.AddStripe(filteredStripePts, (int)linePointsNum);
          }
          catch (Exception e)
          {
            logger.Error($"CAUGHT: ConvertNScannedPointCloudToFilteredAndEdgeCloud::FilterStripe::All: {e}");
            return false;
          }

          try
          {
            // The edge pass filters the output of the first pass, not the raw line.
            var err = stripeFilterEdge.FilterStripe(filteredStripePts,
                                                    linePointsNum,
                                                    edgeStripePts,
                                                    ref edgeStripePtsNum,
                                                    null,
                                                    ref edgeStripePtsActualTriple,
                                                    geomRef);
            if (err != MStripeFilter.MFTErrorCodes.MF_NO_ERROR || edgeStripePtsNum == 0)
            {
              logger.Trace($"$    Stripe Filter Error in Edge calculation - num of LinePts = {linePointsNum}");
              edgeStripePts = filteredStripePts;
              edgeStripePtsNum = linePointsNum;
            }
            EdgeCloud.NewStripe(name, new MGVectorT<double>(direction.x, direction.y, direction.z),
                                          new MGPointT<double>(translation.x, translation.y, translation.z));
            EdgeCloud.AddStripe(edgeStripePts, (int)edgeStripePtsNum);
          }
          catch (Exception e)
          {
            logger.Error($"CAUGHT: ConvertNScannedPointCloudToFilteredAndEdgeCloud::FilterStripe::Edge: {e}");
            return false;
          }
        }
      }
      logger.Trace($"(Mesh)    - ConvertNScannedPointCloudToFilteredAndEdgeCloud {functionTimer.Elapsed}");
      return true;
    }

    /// This version expects a cloud which is not stripified, and only voxelizes the data instead.
    /// Function which takes a point list and returns a voxelized RS Cloud
    public static bool ConvertPointListToVoxelizedRSCloud(List<NPoint> PointListIn, double VoxelSize, out MGCloud RSCloud)
    {
      RSCloud = new MGCloud();

      // use a voxelizer to remove points closer to each other than VoxelSize, and copy the
      // points that aren't to preserve the cloud space occupied while removing points
      // it may actually be more expensive to do this than just using the stripe filter
      NVoxelCloud vox = new NVoxelCloud(VoxelSize);
      vox.AddPoints(PointListIn);
      foreach (var pt in vox.GetVoxelPoints())
      {
        MGPointT<double> point = new MGPointT<double>(pt.x, pt.y, pt.z);
        RSCloud.AddPointInMemory(point);
      }
      return true;
    }

    /// This version expects a cloud which is not stripified, and only voxelizes the data instead.
    /// Function which takes a scanned point cloud and returns a voxelized RS Cloud
    public static bool ConvertNScannedPointCloudToVoxelizedRSCloud(NScannedPointCloud NSPC, double VoxelSize, out MGCloud RSCloud)
    {
      RSCloud = new MGCloud();

      // use a voxelizer to remove points closer to each other than VoxelSize, and copy the
      // points that aren't to preserve the cloud space occupied while removing points
      // it may actually be more expensive to do this than just using the stripe filter
      if (!ConvertPointListToVoxelizedRSCloud(NSPC.GetAllPoints(), VoxelSize, out RSCloud))
      {
        return false;
      }

      return true;
    }

    /// This version expects a cloud which is not stripified, and only voxelizes the data instead.
    /// Function which takes a RS Cloud and returns a voxelized RS Cloud
    public static bool ConvertRSCloudToVoxelizedRSCloud(IMGCloud RSCloudIn, double VoxelSize, out MGCloud RSCloudVox)
    {
      RSCloudVox = new MGCloud();

      // use a voxelizer to remove points closer to each other than VoxelSize, and copy the
      // points that aren't to preserve the cloud space occupied while removing points
      // it may actually be more expensive to do this than just using the stripe filter
      if (!ConvertPointListToVoxelizedRSCloud(ConvertGCloudToNPointList(RSCloudIn), VoxelSize, out RSCloudVox))
      {
        return false;
      }

      return true;
    }

    /// Function which takes a RS kernel cloud and adds its points to a voxel cloud
    public static bool ConvertRSCloudToNVoxelCloud(IMGCloud RSCloudIn, NVoxelCloud nVoxelCloud)
    {
      if (RSCloudIn == null)
      {
        return false;
      }
      List<NPoint> ptList = new List<NPoint>();
      ptList = ConvertGCloudToNPointList(RSCloudIn);
      nVoxelCloud.AddPoints(ptList);

      return true;
    }

    public static NScannedPointCloud ConvertGCloudToNScannedPointCloud(IMGCloud gCloud)
    {
      NScannedPointCloud NSPC = new NScannedPointCloud();
      // Purge runs before iteration so pack indices cover the cloud without gaps.
      gCloud.Purge(); // Fixes tiling asymetry.
      MGVectorT<double> gDir = new MGVectorT<double>(), lastGdir = new MGVectorT<double>();
      NScanLine scanLine = new NScanLine();
      // gDir is still default-constructed here. The first pack's direction replaces this frame
      // below, so only the empty line of an empty cloud keeps it.
      NUnitVector sd = new NUnitVector(-gDir.X, -gDir.Y, -gDir.Z);
      NTransform nTrans = new NTransform(new NVector(), sd);
      scanLine.scannerFrame = nTrans;
      for (uint packIndex = 0; packIndex < gCloud.GetNumber(); packIndex++)
      {
        MGCloudIterator iPack = new MGCloudIterator(gCloud, packIndex, false);
        iPack.IteratesOnScanDir();

        // The first point sets the reference direction, so it joins the current line.
        if (packIndex == 0)
        {
          iPack.GetScanningDirection(out gDir);
          lastGdir = gDir;
          sd = new NUnitVector(-gDir.X, -gDir.Y, -gDir.Z);
          scanLine.scannerFrame = new NTransform(new NVector(), sd);
        }
        MGPointT<double> ptOnStripe = iPack.PointCoord();

        if (!iPack.GetScanningDirection(out gDir))
        {
          return null; // Data incomplete
        }

        // Points are grouped into one line while the scan direction matches exactly. Any change
        // starts a new line.
        if (gDir.Equals(lastGdir))
        {
          scanLine.points.Add(new NPoint(ptOnStripe.X, ptOnStripe.Y, ptOnStripe.Z));
        }
        else
        {
          NSPC.AddScanLine(scanLine);

          lastGdir = gDir;
          scanLine = new NScanLine();
          scanLine.points.Add(new NPoint(ptOnStripe.X, ptOnStripe.Y, ptOnStripe.Z));

          // Add orientation information to the point cloud object
          sd = new NUnitVector(-gDir.X, -gDir.Y, -gDir.Z);
          nTrans = new NTransform(new NVector(), sd);
          scanLine.scannerFrame = nTrans;
        }
      }
      // Adds the line still open after the loop, which can be empty when the cloud is empty.
      NSPC.AddScanLine(scanLine);

      return NSPC;
    }

    public static List<NPoint> ConvertGCloudToNPointList(IMGCloud gCloud)
    {
      List<NPoint> plist = new List<NPoint>();
      for (uint packIndex = 0; packIndex < gCloud.GetNumber(); packIndex++)
      {
        MGCloudIterator iPack = new MGCloudIterator(gCloud, packIndex, false);

        MGPointT<double> ptOnStripe = iPack.PointCoord();
        plist.Add(new NPoint(ptOnStripe.X, ptOnStripe.Y, ptOnStripe.Z));
      }
      return plist;
    }

    public static List<NVector> ConvertGCloudToNVectorList(IMGCloud gCloud)
    {
      List<NVector> vlist = new List<NVector>();
      for (uint packIndex = 0; packIndex < gCloud.GetNumber(); packIndex++)
      {
        MGCloudIterator iPack = new MGCloudIterator(gCloud, packIndex, false);

        MGPointT<double> ptOnStripe = iPack.PointCoord();
        vlist.Add(new NVector(ptOnStripe.X, ptOnStripe.Y, ptOnStripe.Z));
      }
      return vlist;
    }

    public static MGCloud ConvertNVectorListToGCloud(IList<NVector> vecs)
    {
      MGCloud gCloud = new MGCloud();
      foreach (NVector v in vecs)
      {
        gCloud.AddPointInMemory(new MGPointT<double>(v.x, v.y, v.z));
      }
      return gCloud;
    }

    public static MGCloud ConvertNPointListToGCloud(IList<NPoint> pts)
    {
      MGCloud gCloud = new MGCloud();
      foreach (NPoint pt in pts)
      {
        MGPointT<double> v = new MGPointT<double>(pt.x, pt.y, pt.z);
        gCloud.AddPointInMemory(v);
      }
      return gCloud;
    }

    // This function extends Poly.GetDeviation method by supplying an accurate gradation
    // mapping which Reshaper could not get for itself, given the exported image and
    // the DVS deviation shader included with Reshaper would not line up in a way that
    // allowed the deviation values of individual points to be determined post-analysis.
    public static NValueMesh AssociateDeviationValuedPointsWithMesh(NMesh Mesh, IList<NPoint> Pts, IList<double> Devs)
    {
      NValueMesh nValueMesh = new NValueMesh(Mesh);

      // A null entry means no point mapped to that vertex. Those vertices end up NaN.
      IList<double?> sumDeviation = new double?[Mesh.Vertices.Count];
      IList<int?> sumOpNum = new int?[Mesh.Vertices.Count];
      for (int i = 0; i < Pts.Count; i++)
      {
        // Squared distances are compared against this value, so a point more than 1000 units from
        // every vertex falls back to vertex 0.
        double shortestDist = 1000000; // biggest distance covered by this function call, take no chances
        int shortestDistIndex = 0;
        for (int j = 0; j < Mesh.Vertices.Count; j++)
        {
          NPoint deviationPoint = Pts[i];
          double dist = deviationPoint.SquaredDistance(Mesh.Vertices[j]);
          if (dist < shortestDist)
          {
            shortestDistIndex = j;
            shortestDist = dist;
          }
        }
        List<int> samePointIndexList = new List<int>();
        // Vertices that coincide with the nearest one, such as seam duplicates, all receive the
        // deviation.
        for (int tsi = 0; tsi < Mesh.Vertices.Count; tsi++) // linear search. bad, but unless lots of points fall on the same 
        {
          NPoint tp = Mesh.Vertices[tsi];
          if (tp.IsEqualWithinTolerance(Mesh.Vertices[shortestDistIndex], 0.000000001))
          {
            samePointIndexList.Add(tsi);
          }
        }
        foreach (int si in samePointIndexList)
        {
          if (sumDeviation[si] == null)
          {
            sumDeviation[si] = 0;
          }
          if (sumOpNum[si] == null)
          {
            sumOpNum[si] = 0;
          }
          sumDeviation[si] = sumDeviation[si] + Devs[i]; // n opts or overflow
          sumOpNum[si] = sumOpNum[si] + 1;
        }
      }

      nValueMesh.Values = new double[nValueMesh.Vertices.Count].ToList();
      for (int i = 0; i < nValueMesh.Vertices.Count; i++)
      {
        if (sumDeviation[i] == null || sumOpNum[i] == null || sumOpNum[i] == 0)
        {
          nValueMesh.Values[i] = Double.NaN;
          continue;
        }
        // Each vertex gets the mean deviation of the points assigned to it. For example, values
        // 0.2 and 0.4 give 0.3.
        nValueMesh.Values[i] = (double)sumDeviation[i] / sumOpNum[i].Value;
      }

      return nValueMesh;
    }

    public static List<NPoint> VoxelSamplePoints(List<NPoint> PointsIn, double VoxelSize, int BestPointType = 1)
    {
      var ret = new List<NPoint>();
      MGCloud rsParsedCloud = new MGCloud();
      // The normal table is set up with the voxel size before adding points, so AddPointInDensity
      // thins points by density.
      rsParsedCloud.NormalTableCreate(VoxelSize, null, BestPointType);

      int dupInfo = 0;
      foreach (NPoint a in PointsIn)
      {
        MGPointT<double> point = new MGPointT<double>(a.x, a.y, a.z);
        rsParsedCloud.AddPointInDensity(point, ref dupInfo, 2 /* (down) sampling */);
      }
      // Purge runs before iteration so only the retained points are visited.
      rsParsedCloud.Purge();

      for (uint i = 0; i < rsParsedCloud.GetNumber(); i++)
      {
        MGPointT<double> pt = new MGCloudIterator(rsParsedCloud, i, false).PointCoord();
        NPoint nPt = new NPoint(pt.X, pt.Y, pt.Z);
        ret.Add(nPt);
      }
      return ret;
    }
  }
}
