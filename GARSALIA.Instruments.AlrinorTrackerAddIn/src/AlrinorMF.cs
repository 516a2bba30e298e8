/*
 * Holds static state shared across the add-in: one tracker instance plus angle and length unit
 * labels that any class here can read or set.
 */
using LMF.Tracker;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
    internal class AlrinorMF
    {
        public  static LMF.Tracker.Tracker Tkr { get; set; }  
        private static string _angleUnit;
        public static string AngleUnit
        {
            get
            {
                return _angleUnit;
            }
            set
            {
                // The value is stored with a leading space, so setting "deg" makes the getter
                // return " deg". The getter returns null until the unit is first set, and
                // LengthUnit behaves the same way.
                _angleUnit = " " + value;
            }
        }

        private static string _lenghtUnit;
        public static string LengthUnit
        {
            get
            {
                return _lenghtUnit;
            }
            set
            {
                _lenghtUnit = " " + value;
            }
        }

    }
}
