/*
 * Describes one region as a set of boundary perimeters plus two spacing distances, ptToPt and
 * lineToLine. Perimeters arrive through AddPerim and distances through SetPtToPtDist and
 * SetLineToLineDist, and GetCentroid derives a centre from the stored perimeters.
 * ActionParamRegions keeps a list of these and copies each one through SetEqualTo, which in turn
 * copies both distances and every perimeter. Serialization writes the two distances and the
 * perimeter list under their field names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    public class ActionParamRegion : InstrumentActionParameter, ISerializable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentActionParameters");
        /// <summary>
        /// These stay null until a restore, a Set*Dist call, or a SetEqualTo from a source that
        /// has them. TraceOut throws while they are null.
        /// </summary>
        public ActionParamDoubleWithRange ptToPt;
        public ActionParamDoubleWithRange lineToLine;
        /// <summary>
        /// Starts empty, and a restore whose stream lacks "perims", or an earlier key, keeps this
        /// empty list.
        /// </summary>
        public List<ActionParamPerimeter> perims = new List<ActionParamPerimeter>();

        public ActionParamRegion(string _name) : base(_name) { }

        public ActionParamRegion(ActionParamRegion source) : base(source)
        {
            this.SetEqualTo(source);
        }

        #region ISerializable Member Functions
        protected ActionParamRegion(System.Runtime.Serialization.SerializationInfo info,
                                 System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
        {
            // reset (restore) values
            try
            {
                ptToPt = (ActionParamDoubleWithRange)info.GetValue("ptToPt", typeof(ActionParamDoubleWithRange));
                lineToLine = (ActionParamDoubleWithRange)info.GetValue("lineToLine", typeof(ActionParamDoubleWithRange));
                perims = (List<ActionParamPerimeter>)info.GetValue("perims", typeof(List<ActionParamPerimeter>));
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
            info.AddValue("ptToPt", ptToPt);
            info.AddValue("lineToLine", lineToLine);
            info.AddValue("perims", perims);
        }
        #endregion
        /// <summary>
        /// Takes what Avg returns for each perimeter's points, sums those results and scales by one
        /// over the perimeter count, so each perimeter weighs the same whatever its point count. If
        /// Avg gives (1,0,0) and (4,0,0), the sum (5,0,0) scaled by 1/2 is (2.5,0,0). Inclusion and
        /// exclusion perimeters count alike, and with no perimeters the method returns null.
        /// </summary>
        public NVector GetCentroid()
        {
            if (perims.Count <= 0)
                return null;

            // used to avg the centroids of each boundary
            NVector cSum = new NVector();

            foreach (var perim in perims)
            {
                var avg = perim.GetPoints().Avg();
                cSum += avg;
            }

            cSum.Scale(1.0 / perims.Count);

            return cSum;
        }

        /// <summary>
        /// Builds a fresh perimeter with the source's isInclusion, because SetEqualTo does not copy
        /// that flag, then copies the points into it. The argument itself is not stored.
        /// </summary>
        public void AddPerim(ActionParamPerimeter perimeter)
        {
            ActionParamPerimeter newPerim = new ActionParamPerimeter("",perimeter.isInclusion);
            newPerim.SetEqualTo(perimeter);
            this.perims.Add(newPerim);
        }

        /// <summary>
        /// The first call creates this region's own object from a copy of the input. Later calls
        /// update that object in place, so any reference taken from ptToPt earlier sees the new
        /// settings.
        /// </summary>
        public void SetPtToPtDist(ActionParamDoubleWithRange ptToPtIn)
        {
            if (this.ptToPt == null)
                this.ptToPt = new ActionParamDoubleWithRange(ptToPtIn);
            else
                this.ptToPt.SetEqualTo(ptToPtIn);
        }

        /// <summary>
        /// Follows the same create-then-update pattern as SetPtToPtDist, for the line spacing.
        /// </summary>
        public void SetLineToLineDist(ActionParamDoubleWithRange lineToLineIn)
        {
            if (this.lineToLine == null)
                this.lineToLine = new ActionParamDoubleWithRange(lineToLineIn);
            else
                this.lineToLine.SetEqualTo(lineToLineIn);
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;
            var source = obj as ActionParamRegion;
            if (source == null)
                return false;

            // Compares with the != operator, which InstrumentActionParameter overloads to compare
            // values, so the distance copies made by SetEqualTo pass.
            if (this.ptToPt != source.ptToPt)
                return false;
            if (this.lineToLine != source.lineToLine)
                return false;

            // Perimeters are compared in order using ActionParamPerimeter.Equals.
            return perims.SequenceEqual(source.perims);            
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Calls MakeCopy on source.ptToPt and source.lineToLine, so the source needs both
        /// distances set before it is copied.
        /// </summary>
        public override void SetEqualTo(InstrumentActionParameter input)
        {
            var source = input as ActionParamRegion;
            if (source == null)
                return;
            base.SetEqualTo(source);
            // The two distance objects are copied, like the perimeters, so changing one on
            // either region leaves the other alone.
            ptToPt = source.ptToPt.MakeCopy();
            lineToLine = source.lineToLine.MakeCopy();
            // Clears before copying, so perimeters already on this region are dropped, not merged.
            perims.Clear();
            foreach (var item in source.perims)
            {
                var newPerim = item.MakeCopy();
                perims.Add(newPerim);
            }
        }

        public override void TraceOut()
        {
            base.TraceOut();
            logger.Debug("ptToPt Dist = " + ptToPt.value);
            logger.Debug("lineToLine Dist = " + lineToLine.value);
            foreach (var perim in perims)
                perim.TraceOut();
        }
    }
}
