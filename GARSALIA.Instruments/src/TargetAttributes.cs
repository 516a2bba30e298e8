using GARSALIA.Core;
using System;

namespace GARSALIA.Instruments
{
    /// <summary>
    /// An important later development in software layering is to
    /// encapsulate the DEVICE and its special targets.
    /// Some attributes are one time joins such as:
    /// Targets with assemblers will have a type declared
    /// and an offset defined that will tell the device how to
    /// take measurements.
    /// 
    /// </summary>
    [Serializable()]
    public class TargetAttributes
    {
        /// <summary>
        /// Intent is to use these for miking targets
        /// </summary>
        public targetType targType; //passed to logic and user control
        public bool IsScanner()
        {
           // This must list the same types as the static overload below, so a change to one should
           // be made to both.
           return targType == targetType.tt_linescanner_tscan || targType == targetType.tt_linescanner_LAS || targType == targetType.tt_linescanner_iscan || targType == targetType.tt_lineScanner_hexarmscanner|| targType == targetType.tt_areascanner_zeus || targType == targetType.tt_linescanner_faroarmscanner ;
        }
        public static bool IsScanner(targetType query)
        {
           return query == targetType.tt_linescanner_tscan || query == targetType.tt_linescanner_LAS || query == targetType.tt_linescanner_iscan || query == targetType.tt_lineScanner_hexarmscanner || query == targetType.tt_areascanner_zeus || query == targetType.tt_linescanner_faroarmscanner;
        }
        //Intent is to use these for assembly targets.
        public bool canAccommodateTooling;//Linescanner might scan without tooling.

        /// <summary>
        /// The default is no target type, with tooling allowed.
        /// </summary>
        public TargetAttributes()
        {
            targType = targetType.tt_none;
            canAccommodateTooling = true;

        }
        /// <summary>
        /// Tooling is allowed unless the caller turns it off, for example for a line scanner that
        /// scans without tooling.
        /// </summary>
        public TargetAttributes(targetType _targType, bool canDoTooling = true)
        {
            targType = _targType;
            canAccommodateTooling = canDoTooling;
        }
    }//end class
}
