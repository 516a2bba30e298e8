/*
 * Holds a progress header and message for a status display and raises property-change
 * notifications when either text changes. The delay, cancel and blocking settings are fixed once
 * constructed.
 */
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Dialogs;

namespace UI.BusinessLogic
{
    public class StatusUpdater : GarsaliaLightVmBase, IExecutionStatusMessages, IStatusMessage
    {
        private string _header;
        private string _message;

        public StatusUpdater()
            : this(null, null, null, null, null)
        { }

        /// <summary>
        /// Each null argument gets a default: localized header and message, zero delay, not
        /// cancellable, blocking during execution. So ProgressIndicatorDelay is never null here
        /// despite its int? type.
        /// </summary>
        public StatusUpdater(string header = null, string message = null, int? progressIndicatorDelay = null, bool? isCancellable = null, bool? blockDuringExecution = null)
        {
            ProgressHeader = header ?? Localization.Strings.Please_Wait___;
            ProgressMessage = message ?? Localization.Strings.An_operation_is_in_progress___;
            ProgressIndicatorDelay = progressIndicatorDelay ?? 0;
            IsCancelable = isCancellable ?? false;
            BlockDuringExecution = blockDuringExecution ?? true;
        }

        /// <summary>
        /// Copies all five settings from another status message; a null header or message there is
        /// replaced by the localized default.
        /// </summary>
        public StatusUpdater(IStatusMessage statusUpdater)
            : this(statusUpdater.ProgressHeader, statusUpdater.ProgressMessage, statusUpdater.ProgressIndicatorDelay, statusUpdater.IsCancelable, statusUpdater.BlockDuringExecution)
        { }

        /// <summary>
        /// Raises a notification only when the text differs, so assigning the same string again is
        /// silent.
        /// </summary>
        public string ProgressHeader { get { return _header; } set { if (_header != value) { _header = value; RaisePropertyChanged(nameof(ProgressHeader)); } } }

        public string ProgressMessage { get { return _message; } set { if (_message != value) { _message = value; RaisePropertyChanged(nameof(ProgressMessage)); } } }

        public int? ProgressIndicatorDelay { get; }

        public bool IsCancelable { get; }

        public bool BlockDuringExecution { get; }

        /// <summary>
        /// Raises up to two separate notifications, header first, then message.
        /// </summary>
        public void Update(string header, string message)
        {
            ProgressHeader = header;
            ProgressMessage = message;
        }

        public void Update(string message)
        {
            ProgressMessage = message;
        }
    }
}
