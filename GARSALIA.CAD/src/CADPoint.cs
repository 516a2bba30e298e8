using GARSALIA.Core;

namespace GARSALIA.CAD
{



    /// <summary>
    /// A data container to hold points
    /// they are read only by design.
    /// </summary>
    public class CADPoint
    {
        #region Properties

        /// <summary>
        /// Immutable. Every read hands back a copy, so callers cannot change the stored name or
        /// coordinate.
        /// </summary>
        private string _name = "";
        public string Name
        {
            get { return string.Copy(_name);}
        }

        private NVector _coord = new NVector();
        public NVector Coord
        {
            get { return new NVector(_coord);}
         }

        #endregion

        #region Constructors

        /// <summary>
        /// this one can take the points directly from the CAD models
        /// </summary>
        /// <param name="name"></param>
        /// <param name="coord"></param>
        public CADPoint(string name, NVector coord)
        {
            // Null inputs are replaced with an empty name and a default vector, so the getters
            // never return null.
            _name = name != null ? string.Copy(name) : "";
            _coord = coord != null ? new NVector(coord) : new NVector();
        }

        #endregion
    }
}
