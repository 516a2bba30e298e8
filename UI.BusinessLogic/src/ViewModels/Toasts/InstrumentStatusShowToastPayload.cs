/*
 * Builds a status toast for an instrument, identified by the instrument view model, with zero
 * duration. It exposes the status type as its enum value, its integer value and a translated text.
 * The icon and colour default to informational styling.
 */
using System;
using GARSALIA.Instruments;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toasts
{
    public class InstrumentStatusShowToastPayload : ShowToastPayload, IRemoveableStatusToast
    {
        public int StatusTypeId => ((int) StatusType);
        /// <summary>
        /// Translates the localization key mapped from the enum value on each read.
        /// </summary>
        public string StatusTypeMessage => EnumHelper.GetLocalizationKey(StatusType).Translate();
        public hudStatusType StatusType { get; }

        public InstrumentStatusShowToastPayload(IInstrumentToyViewModel inst, string title, string message,
            hudStatusType type, ToastSeverity severity)
            : base()
        {
            ToastID = inst;
            StatusType = type;
            ToastDuration = TimeSpan.Zero;
            ToastMessage = message;
            ToastTitle = title;
            Severity = severity;
            ToastColor = "InformationalToastIconBrush";
            ToastIcon = "InfoIcon";
            // Only the timeout and communication-error statuses override the icon and colour.
            // Every other status type keeps the informational defaults set above.
            switch (type)
            {
                case hudStatusType.STA_ERR_TIMEOUT_:
                    ToastIcon = "ExclamationIcon";
                    ToastColor = "LightErrorBrush";
                    break;
                case hudStatusType.STA_ERR_COMM_ERROR_:
                    ToastIcon = "FailIcon";
                    ToastColor = "LightErrorBrush";
                    break;
            }
        }
    }
}
