/*
 * Queries and removes toasts on an overlay by object or identifier.
 */
using System;

namespace UI.Interfaces;

public interface IToastOverlayViewModel : IDisposable
{
	bool ToastShownForObject(object toChk);
	void RemoveToast(object toastId, int? optionalParameter = null);
}
