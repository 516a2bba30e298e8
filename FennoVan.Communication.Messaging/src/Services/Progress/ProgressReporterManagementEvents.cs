/*
 * Progress messages, each keyed by a process Guid through the abstract ProgressEvent base: they
 * open a reporter, update its step or message, close it, or cancel the process behind it. The id
 * ties together the messages of one process, so updates, closing and cancelling must use the id
 * the reporter was opened with.
 */
using System;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Progress
{
    [System.Serializable]
    public class CancelProcessThroughProgressReporterEvent : ProgressEvent
    {
        public CancelProcessThroughProgressReporterEvent(Guid processId)
            : base(processId)
        {
        }
    }

    [System.Serializable]
    public class CloseProgressReporterEvent : ProgressEvent
    {
        public CloseProgressReporterEvent(Guid processId)
            : base(processId)
        {
        }
    }

    [System.Serializable]
    public class OpenProgressReporterEvent : ProgressEvent
    {
        /// <summary>
        /// Determinate form: for example, OpenProgressReporterEvent(id, 10) resolves here, with
        /// steps counted out of 10.
        /// </summary>
        public OpenProgressReporterEvent(Guid processId,
                                         int totalSteps,
                                         bool canCancel = false,
                                         bool isBlocking = false,
                                         string message = null)
            : base(processId)
        {
            IsIndeterminate = false;
            TotalSteps = totalSteps;
            IsCancelable = canCancel;
            IsBlocking = isBlocking;
            Message = message;
        }

        /// <summary>
        /// Indeterminate form, chosen when no step count is passed; for example,
        /// OpenProgressReporterEvent(id, true) binds true to canCancel.
        /// </summary>
        public OpenProgressReporterEvent(Guid processId, 
                                         bool canCancel = false, 
                                         bool isBlocking = false,
                                         string message=null)
            : base(processId)
        {
            IsIndeterminate = true;
            // The value -1 marks that there is no step total; IsIndeterminate is the flag to test.
            TotalSteps = -1;
            IsCancelable = canCancel;
            IsBlocking = isBlocking;
            Message = message;
        }

        public bool IsIndeterminate { get; set; }

        public int TotalSteps { get; set; }

        public bool IsBlocking { get; set; }

        public bool IsCancelable { get; set; }

        public string Message { get; set; }
    }

    [System.Serializable]
    public abstract class ProgressEvent
        : ServiceEvent
    {
        protected ProgressEvent(Guid processId)
        {
            ProcessId = processId;
        }

        /// <summary>
        /// Every progress message carries this id so receivers can tell processes apart.
        /// </summary>
        public Guid ProcessId { get; set; }
    }

    [System.Serializable]
    public class UpdateProgressReporterEvent : ProgressEvent
    {
        public UpdateProgressReporterEvent(Guid processId, 
                                           int currentStep,
                                           string message = null)
            : base(processId)
        {
            CurrentStep = currentStep;
            Message = message;
        }

        /// <summary>
        /// Message-only update, in which CurrentStep keeps its default of 0.
        /// </summary>
        public UpdateProgressReporterEvent(Guid processId, string message=null)
            : base(processId)
        {
            Message = message;
        }

        public int CurrentStep { get; set; }

        public string Message { get; set; }
    }
}
