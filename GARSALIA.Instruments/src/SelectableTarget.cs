using System;
using System.Diagnostics;

namespace GARSALIA.Instruments
{
    [Serializable]
    [DebuggerDisplay("{name} | {planarOffset} | {radialOffset}")]
    public class SelectableTarget
    {
        public string name { get; set; } // name of the target
        /// <summary>
        /// Offsets are plain doubles with no range check.
        /// </summary>
        public double planarOffset { get; set; } // both the planarOffset and the radialOffset can be entered in the profile
        public double radialOffset { get; set; } 
        public double manualADMOffset;
        public bool needsManualADMOffsetSet;
        /// <summary>
        /// SelectableTargets keeps at most one target with this flag set through SetSelected.
        /// </summary>
        public bool lastSelected { get; set; } // the target last selected
        public TargetAttributes targAtt { get; private set; } // the target definition based off of target type, or has tooling capability

        public SelectableTarget(targetType _targetType, bool canDoTooling = true)
            : base()
        {
            // The target attributes are fixed at construction and the setter is private.
            targAtt = new TargetAttributes(_targetType, canDoTooling);
        }
    }
}
