/*
 * Declares the base contract, on top of IMGComp, that every IMF feature interface in this
 * namespace extends. It covers copy, translate and transform, center and orientation accessors,
 * initialization checks, discretization, bounding and distance queries, surface and perimeter,
 * borders and an outer-state bool. The orientation getters return Nullable vectors, so callers
 * must handle null. IMGFeatureStatic separately exposes a single bool query,
 * FeatureExtractorDll_Loaded.
 */
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.PolyLine;
using ZalviRio.Mesh;
using System;
using ZalviRio.Point;

namespace ZalviRio.Feature
{
    public interface IMGFeature : IMGComp
    {
        void CopyFeature(IMGFeature ObjToCopy);
        void Translate(MGVectorT<double> VectorToAdd);
        void Transform(IMMatrix3x4 MatToMult);
        MGPointT<double> GetCenter();
        void SetCenter(MGPointT<double> iCenter);
        void InitNull();
        void Discretize(uint NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        uint DiscretizeNumber(float DiscValue);
        float DiscretizeDeviation(uint NbPoint);
        /// <summary>
        /// The lower and upper corners come back through the two ref points, and the int is the
        /// only status signal.
        /// </summary>
        int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint);
        short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt);
        short SetNormalDir(MGVectorT<double> iNormalDir);
        short SetNormals(MGVectorT<double> iNormalDir, MGVectorT<double> iXDir);
        Nullable<MGVectorT<double>> GetNormalDir();
        Nullable<MGVectorT<double>> GetXDir();
        Nullable<MGVectorT<double>> GetYDir();
        bool IsInitialized();
        double GetMainDimension();
        double GetSecondDimension();
        bool IsPlanar();
        MGPointT<double> GetClosestVertex(MGPointT<double> iPoint);
        IMMatrix3x4 GetMatrix();
        IMMatrix3x4 GetNormedMatrix();
        float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true,
            Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null);
        double GetSurface();
        double GetPerimeter();
        void Reverse();
        void GetBorders(System.Collections.Generic.IList<IMGMultiLine> oFeatureTable);
        /// <summary>
        /// The outer state is a single bool that is set, read and inverted through these three
        /// members.
        /// </summary>
        void SetOuterState(bool _iState);
        bool GetOuterState();
        void InvertOuterState();
    }
    public interface IMGFeatureStatic
    {
        bool FeatureExtractorDll_Loaded();
    }
}
