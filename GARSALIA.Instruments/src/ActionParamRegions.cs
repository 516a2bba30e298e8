/*
 * Collects several regions into one parameter. AddRegion and SetEqualTo store new objects rather
 * than the callers' own, and HasPerimPts checks whether any region has a boundary with enough
 * points. Equality, tracing and serialization delegate to each region in list order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    public class ActionParamRegions : InstrumentActionParameter, ISerializable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        public List<ActionParamRegion> regions = new List<ActionParamRegion>();

        public ActionParamRegions(string _name) : base(_name) { }

        public ActionParamRegions(ActionParamRegions source) : base(source)
        {
            this.SetEqualTo(source);
        }
        #region ISerializable Member Functions
        protected ActionParamRegions(System.Runtime.Serialization.SerializationInfo info,
                                 System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
        {
            // reset (restore) values
            try
            {
                // Without the "regions" key, the empty list from the initializer is kept.
                regions = (List<ActionParamRegion>)info.GetValue("regions", typeof(List<ActionParamRegion>));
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
            info.AddValue("regions", regions);
        }
        #endregion

        /// <summary>
        /// Creates a new region under the same name and copies into it, so the list holds a new
        /// object rather than reg itself.
        /// </summary>
        public void AddRegion(ActionParamRegion reg)
        {
            var newReg = new ActionParamRegion(reg.name);
            newReg.SetEqualTo(reg);
            regions.Add(newReg);
        }

        /// <summary>
        /// Returns true as soon as any perimeter in any region has at least three points, the
        /// fewest that can enclose an area. For example, one region with perimeters of 2 and 3
        /// points gives true, while only 2-point perimeters give false, and an empty list gives
        /// false.
        /// </summary>
        public bool HasPerimPts()
        {
            if (regions.Count <= 0)
                return false;
            foreach (var reg in regions)
            {
                if (reg.perims.Count > 0)
                {
                    foreach (var perim in reg.perims)
                    {
                        if (perim.pts.Count > 2)
                            return true;
                    }
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;
            var source = obj as ActionParamRegions;
            if (source == null)
                return false;        

            // Order matters, so the same regions in a different order compare unequal.
            return regions.SequenceEqual(source.regions);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void SetEqualTo(InstrumentActionParameter input)
        {
            var source = input as ActionParamRegions;
            if (source == null)
                return;
            base.SetEqualTo(source);
            // Existing regions are discarded before the source's regions are copied in.
            regions.Clear();

            foreach (var item in source.regions)
            {
                var newRegion = item.MakeCopy();
                regions.Add(newRegion);
            }
        }

        public override void TraceOut()
        {
            base.TraceOut();

            foreach (var reg in regions)
                reg.TraceOut();
        }
    }
}
