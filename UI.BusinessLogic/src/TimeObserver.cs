using System;
using System.Diagnostics;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.Injection;


namespace UI.BusinessLogic
{
    /// <summary>
    /// Starts timing for a block or method when created, for use in a using-block.
    /// </summary>
	public class TimeObserver : IDisposable
    {
        string _title;
        Stopwatch _sw;

        /// <summary>
        /// Create a time observer with a title and start its stopwatch.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="logger"></param>
        public TimeObserver(string title, ILogIt logger = null)
        {
            _title = title;
            // The observer times from construction, so create it right at the start of the block
            // being measured.
            _sw = Stopwatch.StartNew();
        }

        /// <summary>
        /// Ends the observation.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
