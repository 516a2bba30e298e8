/*
 * Exposes a fit result to scripts as read-only inputs for RMS, average, maximum and count. The
 * constructor keeps the FitResults reference it is given, and each getter reads from that
 * reference on every access, so nothing is copied up front.
 */
using GARSALIA.Fitting;
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Data
{
    [ExposeToScripting(Description = "Fit Results.")]
    public class IN_FitResults : ScriptableObject
    {
        /// <summary>
        /// No member replaces this after construction, and a null here makes every getter throw.
        /// </summary>
        private FitResults _fitResults;
        public IN_FitResults(FitResults fit)
        {
            _fitResults = fit;
        }
        [Input("Rms")]
        public double Rms
        {
            get
            {
                return _fitResults.Rms;
            }
        }
        [Input("Average")]
        public double Avg
        {
            get
            {
                return _fitResults.Avg;
            }
        }
        [Input("Maximum value")]
        public double Max
        {
            get
            {
                return _fitResults.Max;
            }
        }
        [Input("Count")]
        public int Count
        {
            get
            {
                return _fitResults.Count;
            }
        }
    }
}
