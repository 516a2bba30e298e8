using GARSALIA.Core;

namespace GARSALIA.CAD
{
    /// <summary>
    /// data container passed around during geometry extraction of CAD model
    /// </summary>
    public class CADEdgePoint
    {
        #region Properties
        /// <summary>
        /// The model is shared by reference and is not copied.
        /// </summary>
        public CADModel Model { get; set; }

        public string EntityPath { get; set;}

        /// <summary>
        /// in CAD model units
        /// </summary>
        public NVector EdgePoint { get; set; }

        public NUnitVector EdgeNormal { get; set; }

        #endregion Constructors
        

        /// <summary>
        /// constructs an instance with default values
        /// </summary>
        public CADEdgePoint()
        {
        }


        /// <summary>
        /// constructs an instance of the object by doing deep copies
        /// </summary>
        /// <param name="rhs"></param>
        public CADEdgePoint(CADEdgePoint rhs)
        {
            // The model and path are shared, while the vectors are copied so they can be changed
            // independently. Throws if rhs is null.
            Model = rhs.Model;
            EntityPath = rhs.EntityPath;
            EdgePoint = rhs.EdgePoint != null ? new NVector(rhs.EdgePoint) : null;
            EdgeNormal = rhs.EdgeNormal != null ? new NUnitVector(rhs.EdgeNormal) : null;
        }
    }
}
