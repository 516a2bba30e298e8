using System;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces;

namespace UI.Graphics3D.ViewModels
{
    /// <summary>
    /// The toasts shown over the main graphics, each kept under the object it is about and an
    /// optional number telling several toasts of one object apart.
    /// </summary>
    public class ToastOverlayViewModel : IToastOverlayViewModel
    {
        private readonly List<(object Id, int? Parameter)> _toasts = new List<(object, int?)>();

        public bool ToastShownForObject(object toChk)
        {
            lock (_toasts)
            {
                return _toasts.Any(t => Equals(t.Id, toChk));
            }
        }

        /// <summary>Without a parameter every toast of the object goes.</summary>
        public void RemoveToast(object toastId, int? optionalParameter = null)
        {
            lock (_toasts)
            {
                _toasts.RemoveAll(t => Equals(t.Id, toastId) && (optionalParameter == null || t.Parameter == optionalParameter));
            }
        }

        public void Dispose()
        {
            lock (_toasts)
            {
                _toasts.Clear();
            }
        }
    }
}
