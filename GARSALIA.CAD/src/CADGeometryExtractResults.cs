/*
 * Mutable result holder for one geometry extraction. It carries a picked point and normal, guarded
 * by GotPointAndNormal, and an extracted geometry, guarded by GotGeometry, together with the
 * owning model, entity path, an optional face mesh and caller data.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.CAD
{
    /// <summary>
    /// a data container object for keeping track of results of the ExtractGeometryFromCAD() call
    /// </summary>
    public class CADGeometryExtractResults
    {
        #region Properties

        private CADModel _model;
        public  CADModel Model
        {
            get { return _model;}
            set {_model = value; }
        }

        private string _entityPath;
        public string EntityPath
        {
            get { return _entityPath;}
            set {_entityPath = value; }
        }

        public bool GotPointAndNormal { get; set; }

        private NVector _selPoint;
        /// <summary>
        /// in CAD model units
        /// </summary>
        public NVector SelectionPoint
        {
            get { return _selPoint;}
            set { _selPoint = value; }
        }

        private NUnitVector _normal;
        public NUnitVector SelectionNormal
        {
            get { return _normal;}
            set {_normal = value; }
        }

        public bool GotGeometry { get; set; }

        private GeometryBase _selGeometry;
        public GeometryBase SelectionGeometry
        {
            get { return _selGeometry;}
            set { _selGeometry = value; }
        }
        public Core.NMesh FaceMesh { get; set; }
        public Object UserData { get; set; }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Both flags start false, the point and normal start as freshly constructed vectors, and
        /// the path starts empty rather than null, so readers should check the flags before
        /// trusting the values. Model, geometry, mesh and UserData stay null.
        /// </summary>
        public CADGeometryExtractResults()
        {
            GotPointAndNormal = false;
            SelectionPoint = new NVector();
            SelectionNormal = new NUnitVector();
            GotGeometry = false;
            EntityPath = "";
        }
        #endregion Constructors
    }
}
