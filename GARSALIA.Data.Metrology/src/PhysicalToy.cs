/*
 * Base for toys backed by a single geometry. Derived types override GetGeometry, and most queries
 * cast that geometry to a capability interface (IPlanar, IDirection, IRay, IPointReducible,
 * IRadius), returning null when the geometry is missing or lacks the interface. Set copies the
 * shared flags and then calls the virtual SetPhysicalProperties so each derived type can copy its
 * own data. GetDimensions asks derived types first through GetDimensionsInner and otherwise builds
 * length and diameter dimensions from the geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PhysicalToy : MetrologyBuildingToy, IDirtManagement, INVector, IObjectColor, INTransform, ICalloutTarget
    {
        private bool valid;
        public bool Valid { get { return valid; } set { valid = value; } }

        private bool showDimensions;
        public bool ShowDimensions { get { return showDimensions;  } set { showDimensions = value; } }

        private bool wasExtractedFromCad = false; //if created from Acutal CAD object, such as an Extract Feature, not a generated intersection.
        public bool WasExtractedFromCad { get { return wasExtractedFromCad; } set { wasExtractedFromCad = value; } }

        private System.Drawing.Color objectColor;
        public System.Drawing.Color ObjectColor { get { return objectColor;  } set { objectColor = value; } }


        public PhysicalToy()
        {
            Valid = true;
        }

        public PhysicalToy(PhysicalToy source)
        {
            Set(source);
        }

        /// <summary>
        /// Flags are copied, and SetPhysicalProperties is called, only when the source is itself a
        /// PhysicalToy.
        /// </summary>
        public override void Set(Toy source)
        {
            base.Set(source);
            PhysicalToy sourceToy = source as PhysicalToy;
            if (sourceToy != null)
            {
                this.Valid = sourceToy.Valid;
                this.ShowDimensions = sourceToy.ShowDimensions;
                this.ObjectColor = sourceToy.ObjectColor;

                this.WasExtractedFromCad = sourceToy.WasExtractedFromCad;

                SetPhysicalProperties(sourceToy);
            }
        }

        public virtual void SetPhysicalProperties(PhysicalToy source)
        {

        }

        /// <summary>
        /// Null here; every query below that starts from the geometry then gives null, false or no
        /// action.
        /// </summary>
        public virtual GeometryBase GetGeometry()
        {
            return null;
        }
        
        public virtual double GetAppropriateOffset(TargetOffsets offsets)
        {
            return offsets.Offset;
        }

        /// <summary>
        /// Returns the Proximity of geometry to a feature.  This is a distance estimation.  NOT to be used as part of a solving algorithm.  
        /// This routine reduces the toy geometry to 1D and represents the toy as a point.
        /// </summary>
        /// <param name="target">The measurement target.</param>
        /// <returns>The Proximity to a feature if the toy is in front of the target, otherwise null.</returns>
        public virtual double? GetProximityToFeature(TargetToy target, bool useRadialOffset = false)
        {
            // Returns null when there is no geometry or the projection fails.
            var geom = GetGeometry();
            if (geom == null)
            {
                return null;
            }

            var offset = useRadialOffset ? target.GetTargetOffsetRadial() : target.GetTargetOffset();  
                
            double signedDistanceToGeom;
            var projectionOnToGeomSucceeded = geom.ProjectPointToPrimitiveAndGetSignedDistance(target.Point, 0.0, out signedDistanceToGeom, true);
            if (projectionOnToGeomSucceeded)
            {
                // Compares the unsigned distance with the target offset. Example: a signed
                // distance of -3 with offset 1 gives 2; a signed distance of 0.5 with offset 1
                // gives 0.5.
                return Math.Abs(Math.Abs(signedDistanceToGeom) - offset);  
            }
            return null;
        }

        public virtual Ray GetGuidanceVectorToNominal(TargetToy tgt)
        {
            return null;
        }

        public Plane GetPlane()
        {
            return ((GetGeometry() as IPlanar)?.GetPlane());
        }


        public virtual void ReverseNormalDirection()
        {
            var geom = GetGeometry();
            // Only planar geometry is flipped; any other kind is left as it is.
            if (geom is IPlanar)
                geom.FlipZAxisWhilePreservingXAxis();
        }

        public virtual NVector GetReduciblePoint()
        {
            return (GetGeometry()  as IPointReducible)?.GetReduciblePoint();
        }

        public virtual NVector GetNVector()
        {
            return GetReduciblePoint();
        }

        public virtual NUnitVector GetDirection()
        {
            return (GetGeometry() as IDirection)?.GetDirection();
        }

        public virtual void ReverseDirection()
        {
            ((GetGeometry() as IDirection))?.ReverseDirection();
        }

       
       



        public virtual NVector GetPosition()
        {
            return GetGeometry()?.GetOrigin();
        }

        public virtual Ray GetRay()
        {
            return (GetGeometry() as IRay)?.GetRay();
        }

        /// <summary>
        /// A direct cast: a null geometry yields null, but a geometry that is not an
        /// IProjectionTarget throws InvalidCastException.
        /// </summary>
        public virtual PointAndNormal ProjectPoint(NVector measuredPt)
        {
            return ((IProjectionTarget)GetGeometry())?.ProjectPoint(measuredPt);
        }

        public virtual IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts, System.Threading.CancellationTokenSource cancelToken = null)
        {
            return ((IProjectionTarget)GetGeometry())?.ProjectPoints(measuredPts, null);
        }

        public virtual PointAndNormal ProjectPointBounded(NVector measuredPt)
        {
            return GetGeometry()?.ProjectPointBounded(measuredPt);
        }

        protected bool GetEndPoints(out NVector ptA, out NVector ptB)
        {
            // False, with both points null, when there is no geometry, it is not an IRay, or it
            // yields no ray.
            ptA = ptB = null;
            var result = (GetGeometry() as IRay)?.GetRay()?.GetEndPoints(out ptA, out ptB);
            return result ?? false;
        }

        /// <summary>
        /// Gets the list of Dimension Measurements
        /// </summary>
        public List<DimensionableCharacteristic> GetDimensions()
        {
            List<DimensionableCharacteristic> result = null;

            //Try from derived classes within call stack first (& as a courtesy)
            result = GetDimensionsInner();
            // A non-empty list from a derived type is returned as is, and the generic dimensions
            // below are skipped.
            if (result != null && result.Any()) 
            {
                return result;
            }

            result = new List<DimensionableCharacteristic>();

            NVector ptA;
            NVector ptB;
            if (GetEndPoints(out ptA, out ptB))
            {
                result.Add(new DimensionableCharacteristicLength() { ID = DimensionableCharacteristicID.Length, ptA = ptA, ptB = ptB });
            }

            // The toy must implement IRadius, while the radius is read from the geometry. If the
            // geometry is not IRadius the value is -1, so no diameter is added.
            if (this is IRadius)
            {
                NVector rPtA, rPtB;

                var radius = (GetGeometry() as IRadius)?.Radius ?? -1.0;
                if (radius > 0)
                {
                    var diaCenter = GetReduciblePoint();
                    if (diaCenter != null)
                    {
                        var ctr = new NVector(diaCenter);

                        rPtA = ctr + (GetGeometry().Frame).GetXAxis() * radius;
                        // Example: radius 2 gives points 2 units on each side of the centre along
                        // the frame's x axis, a dimension of length 4.
                        rPtB = ctr - (GetGeometry().Frame).GetXAxis() * radius;

                        result.Add(new DimensionableCharacteristicLength() { ID = DimensionableCharacteristicID.Diameter, ptA = rPtA, ptB = rPtB });
                    }
                } 
            }

            // An empty list is reported as null, so callers test for null only.
            if (result.Count < 1)
            {
                return null;
            }
            else
            {
                return result;
            }
        }

        protected virtual List<DimensionableCharacteristic> GetDimensionsInner()
        {
            return null;
        }

        public override bool TransformToy(NScalingTransform deltaTransInWorld)
        {
            var g = GetGeometry();
            if (g == null)
            {
                return false;
            }

            // The change is multiplied on the left, so it is applied in world space after the
            // existing frame.
            g.Frame = deltaTransInWorld * g.Frame;
            return true;
        }

        public virtual bool IsComputed
        {
            get
            {
                // True when this toy is itself an IComputable, or when some IComputable lists it
                // as an output.
                return  this is IComputable || GetIComputableThatOutputsMe() != null;
            }
            
        }

        private bool dirty=false;
        public bool Dirty
        {
            get
            {
                return dirty;
            }
            set
            {
                dirty = value;
            }
        }

        public virtual NTransform Transform
        {
            get
            {
                // Reads and writes the geometry's Transform; with no geometry, get returns null
                // and set does nothing.
                return GetGeometry()?.Transform;
            }
            set
            {
                var geom = GetGeometry();
                if (geom != null)
                {
                    geom.Transform = value;
                }
            }
        }

        /// <summary>
        /// Returns a new list holding this toy's callout, if it has one; MeshToy adds more to it.
        /// </summary>
        public virtual List<CalloutToy> GetMyCallouts()
        {
            var list = new List<CalloutToy>();
            var calloutToy = this.GetCallout();
            if (calloutToy != null)
            {
                list.Add(calloutToy);
            }
            return list;
        }
    }
}
