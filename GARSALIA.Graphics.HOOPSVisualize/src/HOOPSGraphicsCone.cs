/*
 * Builds a hollow cone, which may cover only part of a turn, as an HPS shell. Generate lays out a
 * closed wall profile in the XZ plane: a slant line plus a second line a perpendicular distance
 * WallThickness from it. It sweeps copies of that profile through ThetaSpan in ThetaFacets steps
 * and joins neighbouring copies with quads. It caps the two open ends unless the span is exactly
 * 360, then maps everything through Frame. PushToScene validates, throws away any earlier shell,
 * runs Generate, turns the point, normal and facet lists into HPS arrays and inserts a new shell.
 * The three lists are scratch state shared by AddPoint and AddFacet; Clear empties them after each
 * push.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using LG = GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
  internal class HOOPSGraphicsCone : HOOPSGraphicsSurfaceGeometry, IGraphicsCone
  {
    static private readonly LG.ILogIt logger =
      LG.LogItFactory.Instance.GetLogger("HOOPSGraphicsCone");

    #region IGraphicsCone

    public double Length { get; set; }
    public double Angle { get; set; }
    public double ThetaStart { get; set; }
    public double ThetaSpan { get; set; }
    public double WallThickness { get; set; }

    #endregion

    private List<NVector> _points;
    private List<NUnitVector> _normals;
    private List<List<int>> _facets;

    /// <summary>
    /// Angle must be positive and ThetaSpan nonzero, so a negative span passes. The final check
    /// gives a copy of Frame, ThetaSpan and Length to a Cone geometry object; Angle and
    /// WallThickness are not part of that check.
    /// </summary>
    public override bool IsGeometryValid(out string msg)
    {
      if (!base.IsGeometryValid(out msg))
        return false;

      if (Length <= 1e-14)
      {
        msg = $"invalid length {Length}";
        return false;
      }

      if (Angle <= 1e-14)
      {
        msg = $"invalid angle {Angle}";
        return false;
      }

      if (Math.Abs(ThetaSpan) <= 1e-14)
      {
        msg = $"invalid span angle {ThetaSpan}";
        return false;
      }

      Cone geom = new Cone
      {
        Frame = new NTransform(Frame),
        IncludedAngle = ThetaSpan,
        Length = Length
      };
      if (geom.ValidateGeometry() == false)
      {
        msg = "failed geom base validation";
        return false;
      }

      return true;
    }

    /// <summary>
    /// LFacets is the number of steps along the slant and ThetaFacets the number around the sweep;
    /// Generate raises either one to 3 if it is set lower.
    /// </summary>
    private int LFacets { get; set; }
    private int ThetaFacets { get; set; }

    public HOOPSGraphicsCone(HOOPSGraphicsProvider graphicsProvider)
      : base(graphicsProvider)
    {
      // Clear runs first so the lists exist before any call to Generate.
      Clear();
      LFacets = 16;
      ThetaFacets = 32;
    }

    protected override void PushToScene()
    {
      ValidateGeomKey();
      if (!IsGeometryValid(out string msg))
      {
        logger.Warn("geom validation failed: " + msg);
        InnerRemove(true);  // push will cause re-add
        return;
      }

      // An existing shell is never edited: it is removed and GeomKey is dropped so that a new one
      // is inserted below.
      ShellKey shell = GeomKey as ShellKey;
      if (shell != null)
      {
        InnerRemove(true);  // push will cause re-add
        shell = null;
        GeomKey = null;
      }

      _graphicsProvider.SegMgr.GetSegment(this, out SegmentKey segment);

      Generate();
      HPS.Point[] toArray = new HPS.Point[_points.Count()];
      for (int i = 0; i < _points.Count(); i++)
      {
        toArray[i] = _points[i].GetHPSPoint();
      }

      Vector[] normalsArray = new Vector[_normals.Count()];
      for (int i = 0; i < _normals.Count(); i++)
      {
        normalsArray[i] = _normals[i].GetHPSVector();
      }

      // HPS face lists store each face as a vertex count followed by its indices, so every quad
      // takes five slots: the count 4, then its four point indices.
      int[] facetArray = new int[_facets.Count() * 5];
      int counter = 0;
      int index = 0;
      while (counter < _facets.Count())
      {
        List<int> facetPoints = _facets[counter];
        facetArray[index] = 4;
        facetArray[index + 1] = facetPoints[0];
        facetArray[index + 2] = facetPoints[1];
        facetArray[index + 3] = facetPoints[2];
        facetArray[index + 4] = facetPoints[3];
        counter++;
        index += 5;
      }
      shell = segment.InsertShell(toArray, facetArray);
      GeomKey = shell;
      // Normals are set only when the new key validates. They are applied per vertex starting at
      // index 0, which relies on _normals lining up index for index with _points.
      if (ValidateGeomKey())
      {
        AddLiveKey(shell);
        shell.SetVertexNormalsByRange(0, normalsArray);
      }

      // Empties the generated lists; the next push builds them again.
      Clear();
    }

    private void Clear()
    {
      _points = new List<NVector>();
      _normals = new List<NUnitVector>();
      _facets = new List<List<int>>();
    }

    /// <summary>
    /// Appends a point and its normal together so both lists stay the same length, and returns
    /// their shared index.
    /// </summary>
    int AddPoint(NVector pt, NUnitVector norm)
    {
      _points.Add(pt);
      _normals.Add(norm);
      return _points.Count() - 1;
    }

    int AddFacet(int p0, int p1, int p2, int p3)
    {
      List<int> tmpList = new List<int>();
      tmpList.Add(p0);
      tmpList.Add(p1);
      tmpList.Add(p2);
      tmpList.Add(p3);
      _facets.Add(tmpList);
      return _facets.Count() - 1;
    }

    /// <summary>
    /// Moves the finished mesh from the cone's local coordinates into Frame: points get the full
    /// transform, normals only its rotation part.
    /// </summary>
    void MultiplyBlob()
    {
      for (int i = 0; i < _points.Count(); i++)
      {
        _points[i] = Frame * _points[i];
      }
      for (int i = 0; i < _normals.Count(); i++)
      {
        _normals[i] = new NUnitVector(Frame.MultiplyRot(_normals[i]));
      }
    }

    private void Generate()
    {
      double Base = 0.0;

      Clear();

      if (ThetaFacets < 3)
      {
        ThetaFacets = 3;
      }
      if (LFacets < 3)
      {
        LFacets = 3;
      }

      // angle is the sweep per step; a ThetaSpan of 360 over 32 facets gives 11.25. ScaleFactor
      // first holds the rim radius R = Length*tan(Angle/2), with Angle in degrees. Because Base is
      // 0, r1 is 0 and the profile starts at the apex.
      double angle = ThetaSpan / ThetaFacets;
      double ScaleFactor = (Length * Math.Tan((Angle / 2.0) * (Math.PI / 180.0)));
      double r1 = (Base * Math.Tan((Angle / 2.0) * (Math.PI / 180.0)));
      double deltaX = (Length - Base) / LFacets;
      double deltaY = (ScaleFactor - r1) / LFacets;

      int n1 = 0;
      int EndPoint = -1;
      ScaleFactor = r1;
      double Z = Base;

      // (-deltaX, 0, deltaY) is perpendicular to the slant step (deltaY, 0, deltaX), so it is the
      // normal of the first profile; it is reversed for the offset profile below.
      NUnitVector normal = new NUnitVector(-1 * deltaX, 0.0, deltaY);
      normal.Normalize();
      // X and D each place the offset line a perpendicular distance WallThickness from the slant.
      // Shifting the slant down the axis by t/sin(half-angle), or outward by t/cos(half-angle),
      // moves it by t. A zero sine or cosine falls back to 1e6 so there is no division by zero.
      double C1 = Math.Sin((Angle / 2.0) * (Math.PI / 180.0));
      double X = WallThickness;
      if (C1 != 0)
      {
        X = X / C1;
      }
      else
      {
        X = 1e6;
      }
      double D = WallThickness;
      double C3 = Math.Cos((Angle / 2.0) * (Math.PI / 180.0));
      if (C3 != 0)
      {
        D = D / C3;
      }
      else
      {
        D = 1e6;
      }

      // First profile: LFacets+1 points from the apex (0,0,0) to the rim (R,0,Length), at indices
      // 0..LFacets.
      for (int i = 0; i <= LFacets; i++)
      {
        EndPoint = AddPoint(new NVector(ScaleFactor, 0.0, Z), normal);
        ScaleFactor += deltaY;
        Z += deltaX;
      }

      normal.Reverse();
      // The offset profile walks back from rim to apex. Its first point is at rim height, moved
      // outward by D; that point lies on the same offset line as the rest, so the rim closes flat.
      // The other points sit X below their partners and end at (0,0,-X). With LFacets 16 these are
      // indices 17..33, so EndPoint ends at 33.
      for (int i = 0; i <= LFacets; i++)
      {
        ScaleFactor -= deltaY;
        Z -= deltaX;
        NVector Pnt = new NVector(ScaleFactor, 0.0, Z - X);
        if (i == 0)
        {
          Pnt = new NVector(ScaleFactor + D, 0.0, Z);
        }
        EndPoint = AddPoint(Pnt, normal);
      }

      // Turns the whole profile by the transform built from ThetaStart so the sweep begins there.
      NTransform RotMat = new NTransform(0.0, 0.0, ThetaStart);
      for (int i = 0; i <= EndPoint; i++)
      {
        _points[i] = RotMat * _points[i];
        _normals[i] = new NUnitVector(RotMat.MultiplyRot(_normals[i]));
      }

      // Start cap, added for any span other than exactly 360. Quad i joins points i and i+1 with
      // their partners EndPoint-i-1 and EndPoint-i; for i 0 that is (33, 32, 1, 0).
      if (ThetaSpan != 360.0)
      {
        for (int i = 0; i < LFacets; i++)
        {
          AddFacet(EndPoint - i, EndPoint - i - 1,
                               i + 1, i);
        }
      }

      NTransform Map = new NTransform(0.0, 0.0, angle);
      // Each step copies the newest ring through Map and joins it to the ring before; n1 and
      // EndPoint then mark the first and last index of the new ring. With 34 points per ring and
      // 32 steps, the mesh ends with 33 rings and 1122 points. A full 360 sweep leaves the last
      // ring as separate points lying on the first.
      for (int i = 0; i < ThetaFacets; i++)
      {
        int nStart = EndPoint;
        EndPoint = JoinHollow(n1, nStart, Map);
        n1 = nStart + 1;
      }

      // End cap on the last ring, with its winding reversed from the start cap.
      if (ThetaSpan != 360.0)
      {
        for (int i = 0; i < LFacets; i++)
        {
          int ii = i + n1;
          AddFacet(ii, ii + 1,
                               EndPoint - i - 1, EndPoint - i);
        }
      }


      MultiplyBlob();

      return;
    }

    /// <summary>
    /// Appends a rotated copy of ring nStart..nEnd, then joins each neighbouring pair of ring
    /// points to their copies n3 indices later. The quad after the loop links the last ring point
    /// back to the first, closing the profile loop at the apex. Returns the last index of the new
    /// ring.
    /// </summary>
    private int JoinHollow(int nStart, int nEnd, NTransform Map)
    {
      int Join = MultiplyAndAppend(nStart, nEnd, Map);
      int n3 = nEnd - nStart + 1;
      int i = 0;
      for (i = nStart; i < nEnd; i++)
      {
        AddFacet(i, i + 1,
                             i + 1 + n3, i + n3);

      }

      AddFacet(i, nStart,
                           nStart + n3, i + n3);

      return Join;
    }

    /// <summary>
    /// Copies points nStart..nEnd through Map and normals through its rotation only, and returns
    /// the index of the last copy.
    /// </summary>
    private int MultiplyAndAppend(int nStart, int nEnd, NTransform Map)
    {
      int n = 0;
      for (int i = nStart; i <= nEnd; i++)
      {
        NVector v1 = _points[i];
        NVector v2 = Map * v1;
        NUnitVector v3 = new NUnitVector(Map.MultiplyRot(_normals[i]));
        n = AddPoint(v2, v3);
      }

      return n;
    }

  }
}
