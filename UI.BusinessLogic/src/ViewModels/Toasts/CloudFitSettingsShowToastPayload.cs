/*
 * Builds a three-second cloud-fit notification whose identity is the fit results object. The
 * caller's title is used as is. The caller's message is extended with max and RMS values,
 * converted through the facade's building converter, when fit results are supplied.
 */
using System;
using GARSALIA.Fitting;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toasts
{
    public class CloudFitSettingsShowToastPayload : ShowToastPayload
    {
        public CloudFitSettingsShowToastPayload(IFacade facade, FitResults fitResults, string toastTitle, string toastMessage)
            : base()
        {
            Severity = ToastSeverity.Notification;
            ToastID = fitResults;
            ToastIcon = "CloudIcon";
            ToastDuration = TimeSpan.FromSeconds(3);
            if (fitResults == null)
            {
                // Without fit results the facade is never touched, and a null message becomes an
                // empty string.
                ToastMessage = toastMessage ?? string.Empty;
            }
            else
            {
                var converter = facade.Building.Converter;
                var max = converter.ToDisplay(fitResults.Max).DisplayValue;
                var rms = converter.ToDisplay(fitResults.Rms).DisplayValue;
                // If toastMessage is null, string concatenation treats it as empty, so the message
                // then starts with a line break.
                ToastMessage = toastMessage + Environment.NewLine + Strings.Max + ": " + max + ", " + Strings.RMS + ": " + rms;
            }

            ToastTitle = toastTitle;
            ToastFontSize = 18;
            ToastColor = "AccentHighlightBrush";
        }
    }
}
