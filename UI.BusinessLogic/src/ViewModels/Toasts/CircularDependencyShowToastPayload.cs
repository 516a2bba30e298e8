/*
 * Builds a four-second error toast that uses a fixed circular-dependency title and shows the
 * caller's notice text as its message.
 */
using System;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toasts
{
    public class CircularDependencyShowToastPayload : ShowToastPayload
    {
        public CircularDependencyShowToastPayload(string notice) : base()
        {
            ToastDuration = TimeSpan.FromSeconds(4);
            ToastMessage = notice;
            ToastTitle = Strings.Circular_Dependency_Blocked_;
            Severity = ToastSeverity.Error;
        }
    }
}
