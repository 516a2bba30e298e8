using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.CAD
{
    /// <summary>
    /// This is a data structure for input into feature-based analysis.  It is derived from GeometryBase and
    /// refers to features of a CAD model by their IDs.
    /// </summary>
    [Serializable]
    public class CADFeature : GeometryBase
    {
        #region Properties

        /// <summary>
        /// Stores a reference to the model. Copies share it rather than cloning it.
        /// </summary>
        private CADModel _model;
        public CADModel Model
        {
            get { return _model;}
            set {_model = value; }
        }
        private List<string> _featureIDs;
        public List<string> FeatureIDs
        {
            get { return _featureIDs;}
            set {_featureIDs = value; }
        }
        #endregion

        #region Constructors

        public CADFeature()
        {
        }

        public CADFeature(CADFeature source)
        {
            // A null source gives an identity frame with a null model and null IDs.
            Frame.Set(source?.Frame ?? new NTransform());
            Model = source?.Model;
            FeatureIDs = source?.FeatureIDs?.MakeCopy();
        }

        #endregion


        /// <summary>
        /// don't call this.  required for base class.
        /// </summary>
        /// <param name="geom"></param>
        /// <param name="linearTolerance"></param>
        /// <param name="angleToleranceDeg"></param>
        /// <param name="treatOppositeDirectionAsEqual"></param>
        /// <returns></returns>
        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14, 
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            // The tolerance arguments are ignored. Equality depends only on the model and on the
            // set of feature IDs, whatever their order.
            var cpyObj = geom as CADFeature;
            if (cpyObj == null)
            {
                return false;
            }
            // Models are compared by reference, so equal but distinct model objects do not match.
            if (Model != cpyObj.Model)
            {
                return false;
            }
            // Throws if either FeatureIDs list is null, unlike ToString, which allows null.
            var tmpIDs = new List<string>(FeatureIDs);
            tmpIDs.Sort();
            // Joining with commas means IDs that themselves contain commas can collide, for
            // example ["a,b"] against ["a","b"].
            var mstr = string.Join(",", tmpIDs.ToArray());
            var tmpIDs2 = new List<string>(cpyObj.FeatureIDs);
            tmpIDs2.Sort();
            var mstr2 = string.Join(",", tmpIDs2.ToArray());
            if (mstr != mstr2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// there's nothing to scale
        /// </summary>
        /// <param name="s"></param>
        public override void ScaleLength(double s)
        {
        }

        /// <summary>
        /// there's no angle scaling
        /// </summary>
        /// <param name="s"></param>
        public override void ScaleAngle(double s)
        {
        }

        /// <summary>
        /// this is filled with random data of the right types
        /// </summary>
        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
        }

        /// <summary>
        /// this is for debug printing
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Sorted so the same ID set always prints the same way.
            var tmpIDs = new List<string>();
            if (FeatureIDs != null)
            {
                tmpIDs.AddRange(FeatureIDs);
            }
            tmpIDs.Sort();
            var mstr = string.Join(",", tmpIDs.ToArray());
            return base.ToString() + " Feature IDs: " + mstr;
        }


        #region Retrieval and caluclation functions to support Feature-based analytics

        /// <summary>
        /// retrieves a reduced point representing the feature
        /// </summary>
        /// <returns></returns>
        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        /// <summary>
        /// retrieves the plane associated to the object
        /// </summary>
        /// <returns></returns>
        public Plane GetPlane()
        {
            // Copies the frame so the plane can be changed without moving the feature.
            return new Plane() {Frame = new NTransform(Frame)};
        }


        /// <summary>
        /// gets a direction of the feature
        /// </summary>
        /// <returns></returns>
        public  NUnitVector GetDirection()
        {
            return GetAxis();
        }

        /// <summary>
        /// projects a measured point onto the surface of the feature
        /// </summary>
        /// <param name="measuredPt"></param>
        /// <returns></returns>
        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            // Projection is not supported for this type. Callers always get null.
            return null;
        }

        /// <summary>
        /// projects a measured point onto the plane associated to the feature
        /// </summary>
        /// <param name="measuredPt"></param>
        /// <param name="ptOnObjectPlane"></param>
        /// <param name="planeNormalAtProjectedPt"></param>
        /// <returns></returns>
        public bool ProjectPointToPrimitivePlane( NVector measuredPt, out NVector ptOnObjectPlane, 
                                            out NUnitVector planeNormalAtProjectedPt)
        {
            // Always fails with null outputs.
            ptOnObjectPlane = null;
            planeNormalAtProjectedPt = null;

            return false;
        }
        #endregion
    }
}
