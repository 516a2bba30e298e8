/*
 * Exposes a cancellation token source, a Cancel call, and a disposable handle from
 * CancelOnDispose.
 */
using System;
using System.Threading;

namespace UI.Interfaces.Commands.Base;

public interface ICanceller
{
	void Cancel();
	CancellationTokenSource CurrentToken { get; }
	IDisposable CancelOnDispose();
}
