/*
 * Carries an instrument status update: a name, general and measurement messages, a hudStatusType
 * and two numeric values; it does not derive from EventArgs.
 */
using System;

namespace GARSALIA.Instruments
{
    [Serializable]
    public class StatusChangedEventArgs
    {
        public string instrumentName;
        public string generalStatusMsg;
        public string measStatusMsg;
        public hudStatusType hudStat;
        public double value1;
        public double value2;
    }
}
