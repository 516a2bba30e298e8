/*
 * Ties a physical feature toy to a set of CAD element paths and to a CADToy that holds the model.
 * The CADToy lives in a prescribed child cubby rather than a field: GetCADToy, SetCADToy and
 * RemoveCADToy all find that cubby by the CADToy cubby id, and MakePrescribedChild supplies the
 * cubby when it is first needed. Point projection is delegated to the attached CADToy. Geometry
 * comes from the model, by extracting only the first element path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CADFeatureToy :
        PhysicalToy,
        IProjectionTarget
    {
        /// <summary>
        /// May be null (nothing assigns it in the parameterless constructor); callers below guard
        /// with null-conditional access.
        /// </summary>
        private List<CADElementPath> elementPaths;
        public List<CADElementPath> ElementPaths
        {
            get => elementPaths;
            set => elementPaths = value;
        }

        public CADFeatureToy()
        {
        }

        public CADFeatureToy(CADFeatureToy source)
        {
            // underlying PhysicalToy doesn't deep clone, so.
            this.Set(source);
        }

        /// <summary>
        /// Besides the base state, it re-attaches the source's CADToy instance (the same reference,
        /// not a new one) and copies the path list when present, keeping null as null.
        /// </summary>
        public override void Set(Toy source)
        {
            base.Set(source);
            if (source is CADFeatureToy cadFeatureToy)
            {
                this.SetCADToy(cadFeatureToy.GetCADToy());
                this.ElementPaths = cadFeatureToy.ElementPaths?.MakeCopy();
            }
        }

        public CADFeatureToy(CADFeature source)
        {
            Set(source);
        }

        /// <summary>
        /// Builds a new CADToy around the feature's model and creates one element path for each
        /// feature id, in the same order.
        /// </summary>
        public void Set(CADFeature source)
        {
            var cadToy = new CADToy(source.Model);
            this.SetCADToy(cadToy);

            this.ElementPaths = source.FeatureIDs.Select(s => new CADElementPath
            {
                Path = s
            }).ToList();
        }

        /// <summary>
        /// Accessors lock on the instance, so a mesh read and a mesh write never interleave.
        /// </summary>
        private NMesh _mesh;
        public NMesh Mesh
        {
            get
            {
                lock (this)
                {
                    return _mesh;
                }
            }
            set
            {
                lock (this)
                {
                    _mesh = value;
                }
            }
        }

        //-------

        public CADToy GetCADToy()
        {
            // Returns null if the cubby is missing or holds something other than a CADToy.
            var cubby = GetPrescribedChild((int) InferenceEngineToyPrepCubbyId.CADToy);
            return cubby?.GetToy() as CADToy;
        }

        public void SetCADToy(CADToy data)
        {
            // Passing null detaches the CAD toy instead of storing null.
            if (data == null)
            {
                this.RemoveCADToy();
                return;
            }

            //Save it on the prescribed child which must be specified before-hand (tech debt, because we set the read-only flag on certain cubbies, we don't want to set it on this one)     
            var cubby = this.GetPrescribedChildOrAdd((int) InferenceEngineToyPrepCubbyId.CADToy);
            cubby.AttachToy(data, true);
        }

        /// <returns>A cubby with a prefilled id and e.g. read-only, that is ready to parent a drill container</returns>
        public override Cubby MakePrescribedChild(int id)
        {
            // Only the CADToy id gets a plain cubby here, added as a child with no toy; every
            // other id falls through to the base implementation.
            Cubby cubby = null;
            switch ((InferenceEngineToyPrepCubbyId) id)
            {
                case InferenceEngineToyPrepCubbyId.CADToy:
                {
                    cubby = new Cubby(id);
                    break;
                }
            }

            if (cubby != null)
            {
                AddChildWithoutToy(cubby, true);
            }
            else
            {
                cubby = base.MakePrescribedChild(id);
            }

            return cubby;
        }

        /// <summary>
        /// Returns false only when there is no CAD cubby. Otherwise the cubby is removed through
        /// the building, when there is one, and the method returns true.
        /// </summary>
        private bool RemoveCADToy()
        {
            //Save it on the prescribed child which must be specified before-hand (tech debt, because we set the read-only flag on certain cubbies, we don't want to set it on this one) 
            var cubby = GetPrescribedChild((int) InferenceEngineToyPrepCubbyId.CADToy);
            if (cubby == null)
            {
                return false;
            }

            var building = GetBuilding();
            building?.RemoveCubby(cubby, true);
            return true;
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            // Yields null when no CAD toy is attached.
            return GetCADToy()?.ProjectPoint(measuredPt);
        }

        public override IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts,
            CancellationTokenSource cancelToken = null)
        {
            return GetCADToy()?.ProjectPoints(measuredPts, cancelToken);
        }

        /// <summary>
        /// With paths "a" and "b" the result is "CADFeatureToy, FeatureIDs: a,b", because each
        /// path's ToString returns its Path.
        /// </summary>
        public override string ToString()
        {
            var result = this.GetType().Name;
            if (this.ElementPaths?.Any() == true)
            {
                result = (result + ", FeatureIDs: " + String.Join(",", this.ElementPaths));
            }
            return result;
        }

        /// <summary>
        /// Uses default units and only the first element path. Returns null when there are no
        /// paths, no model, or extraction reports no geometry.
        /// </summary>
        public override GeometryBase GetGeometry()
        {
            var cu = new UnitsProfile(); //default units
            GeometryBase geom = null;
            if (this.ElementPaths?.Count > 0)
            {
                var cadToy = this.GetCADToy();
                var cad = cadToy?.Model;
                if (cad == null)
                {
                    return null;
                }
                var featID = this.ElementPaths.First().Path;
                var cgr = cad.ExtractGeometryFromCAD(cu, null, featID, true);
                if (cgr.GotGeometry)
                {
                    geom = cgr.SelectionGeometry;
                }
            }
            return geom;
        }
    }
}
