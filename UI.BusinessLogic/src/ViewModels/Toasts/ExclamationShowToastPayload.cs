/*
 * Builds a compact four-second toast with an exclamation icon and small text. Severity defaults to
 * Warning unless the caller passes another value.
 */
using System;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toasts
{
    public class ExclamationShowToastPayload : ShowToastPayload
    {
        public ExclamationShowToastPayload(string message, ToastSeverity severity = ToastSeverity.Warning)
            : base()
        {
            Severity = severity;
            ToastDuration = TimeSpan.FromSeconds(4);
            ToastMessage = message;
            ToastHeight = double.NaN;
            ToastFontSize = 12;
            ToastIcon = "ExclamationIcon";
            ToastIconHeight = 14;
            ToastColor = "PrimaryForegroundBrush";
        }
    }
}
