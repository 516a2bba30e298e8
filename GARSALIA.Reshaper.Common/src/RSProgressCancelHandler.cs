/*
 * Turns a cancellation token source into a progress callback: the delegate from GetThermometer
 * traces a step when it reaches the next threshold and returns true once cancellation is
 * requested.
 */
using System.Threading;
using GARSALIA.Logging;
using ZalviRio;

namespace GARSALIA.Reshaper.Common
{
    public class RSProgressCancelHandler
    {
        private static readonly ILogIt progressLogger = LogItFactory.Instance.GetLogger("GridMesh");
        public CancellationTokenSource LocalCancelToken { get; set; }
        /// <summary>
        /// The next step value that triggers a trace; it starts at zero and rises by
        /// ProgressIncrement.
        /// </summary>
        private double ProgressRefValue;
        private double ProgressIncrement = 20.0d;
        private string ProgressTitle = "";
        private bool ProgressPublish = false;

        public RSProgressCancelHandler(CancellationTokenSource cancelToken, string title, double increment, bool publish = false)
        {
            LocalCancelToken = cancelToken;
            ProgressIncrement = increment;
            ProgressPublish = publish;
            ProgressTitle = title;
            ResetProgress();
        }

        public void ResetProgress()
        {
            ProgressRefValue = 0.0d;
        }

        public ProgressDelegate GetThermometer()
        {
            return new ProgressDelegate(this.ProgressCallback);
        }

        private bool ProgressCallback(double iCurrentStepi)
        {
            // Each call raises the threshold by only one increment, so with increment 20 the steps
            // 0, 5, 20 and 25 trace at 0 and 20, and a jump from 0 to 70 leaves the threshold at
            // 20.
            if (iCurrentStepi >= ProgressRefValue)
            {
                if (ProgressPublish)
                {
                    string msg = ProgressTitle + iCurrentStepi.ToString();
                    progressLogger.Trace(msg);
                }
                ProgressRefValue += ProgressIncrement;
            }
            // A null token counts as not cancelled.
            if (this.LocalCancelToken?.IsCancellationRequested ?? false)
            {
                string msg = ProgressTitle + "   CANCELLING!!!!!!!";
                progressLogger.Trace(msg);
                return true;
            }
            return false;
        }
    }
}
