/*
 * ScanInfo carries optional scan metadata for a Measurement. Every field starts null, meaning not
 * reported, and is set directly through its public setter.
 */
using GARSALIA.Core;
using System;
using System.Security.Permissions;

namespace GARSALIA.Instruments
{
    [Serializable()]
    public class ScanInfo
    {

        public ScanInfo()
        {
            range = null;
            pctCoverage = null;
            timeStamp = null;
            id = null;
        }
        
        public double? range { get; set; }
        public double? pctCoverage { get; set; }
        public DateTime? timeStamp { get; set; }
        public int? id { get; set; }

    }
}
