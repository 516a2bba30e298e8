/*
 * Keeps one static Tracker instance and the angle and length unit labels as shared static members;
 * both unit setters put a single space in front of the value they receive.
 */
using LMF.Tracker;

namespace GARSALIA.Instruments.AlrinorATScannerAddIn
{
    class AlrinorMF
    {


        public static Tracker Tkr { get; set; }

        static string _angleUnit;
        public static string AngleUnit 
        {
            get 
            {
                return _angleUnit;
            }
            set 
            {
                // Example: assigning "deg" stores " deg", and assigning null stores just " ".
                _angleUnit = " " + value;
            }
        }

        static string _lenghtUnit;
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
