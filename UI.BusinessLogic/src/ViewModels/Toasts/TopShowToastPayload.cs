/*
 * Builds a four-second toast with large text, placed at the top location and showing the given
 * message.
 */
using System;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toasts
{
    public class TopShowToastPayload : ShowToastPayload
    {
        public TopShowToastPayload(string message) : base()
        {
            ToastDuration = TimeSpan.FromSeconds(4);
            ToastMessage = message;
            ToastFontSize = 25;
            Location = ToastLocation.Top;
        }
    }
}
