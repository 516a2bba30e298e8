namespace GARSALIA.GDT
{    
    using System.Text.RegularExpressions;
    using GARSALIA.Core;

    /// <summary>
    /// A named datum that reports to an optional GDTReuseMgr: Set registers the source together
    /// with its new copy, and Scale marks this datum as scaled, which GDTDatumUse checks before
    /// scaling again.
    /// </summary>
    public class GDTDatum : GDTBase
    {
        /// <summary>
        /// Matches a name ending in one or two capital letters inside parentheses; group 1 captures
        /// the letters.
        /// </summary>
        private static Regex _reDatumLabel = new Regex(@".*\(([A-Z]?[A-Z]{1})\)$");

        public GDTDatum() : base()
        {            
            
        }

        public GDTDatum(GDTDatum source) : base(source)
        {                        
            
        }

        public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
        {
            base.Set(source, reuseMgr);
            GDTDatum x = source as GDTDatum;
            if (x != null)
            {                
                reuseMgr?.RegisterDatumCopy(x, this);
            }
        }

        /// <summary>
        /// Returns the captured letters, e.g. "Plane (A)" gives "A" and "Bore(AB)" gives "AB", or
        /// an empty string when the name does not end that way, as with "Plane A".
        /// </summary>
        public static string GetDatumLabelFromName(string name)
        {
            Match match = _reDatumLabel.Match(name);
            if (match?.Success == true)
            {
                if (match.Groups.Count == 2)
                {
                    string val = match.Groups[1].Value;
                    if (val?.Length > 0)
                    {
                        return val;
                    }
                }
            }

            return "";
        }
        
        public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
        {            
            base.Scale(sLength, sAngle, reuseMgr);
            reuseMgr?.MarkDatumAsScaled(this);
        }
    }
}
