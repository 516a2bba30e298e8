/*
 * Holds an ordered list of points outlining one boundary and a flag saying whether the boundary
 * includes or excludes its area. Points are added through AddPt, each wrapped in an unnamed
 * ActionParamNVector, and read back through GetPoints. SetEqualTo replaces the points with copies
 * but does not touch isInclusion, so the copy constructor and ActionParamRegion.AddPerim set that
 * flag themselves.
 */
using System.Linq;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    public class ActionParamPerimeter : InstrumentActionParameter, ISerializable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        public List<ActionParamNVector> pts = new List<ActionParamNVector>();
        /// <summary>
        /// Defaults to true, which is also what a restored object keeps when the stream lacks
        /// "isInclusion".
        /// </summary>
        public bool isInclusion = true;

        public ActionParamPerimeter(string _name, bool _isInclusion) : base(_name)
        {
            this.isInclusion = _isInclusion;
        }

        public ActionParamPerimeter(ActionParamPerimeter source) : base(source)
        {
            this.isInclusion = source.isInclusion;
            this.SetEqualTo(source);
        }

        /// <summary>
        /// The wrapper shares pt rather than copying it.
        /// </summary>
        public void AddPt(NVector pt)
        {
            var newPt = new ActionParamNVector("", pt);
            this.pts.Add(newPt);
        }

        /// <summary>
        /// Select is lazy, so the sequence reflects pts as it stands when enumerated, not when
        /// GetPoints was called.
        /// </summary>
        public IEnumerable<NVector> GetPoints() { return pts.Select(pts => pts.value); }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;
            var source = obj as ActionParamPerimeter;
            if (source == null)
                return false;

            if (this.isInclusion != source.isInclusion)
                return false;

            // Point lists must match element by element in order using ActionParamNVector.Equals,
            // so the same points in another order, or from another starting corner, compare
            // unequal.
            return pts.SequenceEqual(source.pts);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void SetEqualTo(InstrumentActionParameter input)
        {
            ActionParamPerimeter source = input as ActionParamPerimeter;
            if (source == null)
                return;

            base.SetEqualTo(source);
            // Clearing first makes this a replace rather than a merge: with three existing points
            // and a two-point source, two points remain.
            pts.Clear();

            foreach (var item in source.pts)
            {
                var pt =  item.MakeCopy();
                pts.Add(pt);
            }
        }
        #region ISerializable Member Functions
        /// <summary>
        /// If "isInclusion" is missing, the throw also skips "pts", so the list stays empty from
        /// its initializer.
        /// </summary>
        protected ActionParamPerimeter(System.Runtime.Serialization.SerializationInfo info,
                                         System.Runtime.Serialization.StreamingContext context)
                                : base(info, context)
        {
            // reset (restore) values
            try
            {
                isInclusion = (bool) info.GetValue("isInclusion", typeof(bool));
                pts = (List<ActionParamNVector>)info.GetValue("pts", typeof(List<ActionParamNVector>));
            }
            catch {
                // File is an older version, just use defaults
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                           System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("isInclusion", isInclusion);
            info.AddValue("pts", pts);
        }
        #endregion

        public override void TraceOut()
        {
            base.TraceOut();
            logger.Debug("isInclusion = " + isInclusion);

            foreach (var pt in pts)
                pt.TraceOut();

        }
    }
}
