/*
 * An NLog target, registered under the name NlogViewer, that runs the base Write and then raises
 * LogReceived with each event for whoever has subscribed.
 */
using System;
using NLog;
using NLog.Common;
using NLog.Targets;

namespace UI.WpfCore.Controls
{
    [Target("NlogViewer")]
    public class NlogViewerTarget : Target
    {
        public event Action<AsyncLogEventInfo> LogReceived;

        protected override void Write(AsyncLogEventInfo logEvent)
        {
            base.Write(logEvent);

            if (LogReceived != null)
            {
                LogReceived(logEvent);
            }
        }
    }
}
