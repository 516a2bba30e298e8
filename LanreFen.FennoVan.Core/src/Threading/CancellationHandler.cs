/*
 * Hands out cancellation tokens from one shared source, which is created lazily, optionally linked
 * with an external token. Cancel triggers the shared source, disposes it and every linked source,
 * and clears them, so the next GetToken starts a fresh source. All members lock one object, and
 * after Dispose both GetToken overloads and Cancel throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace LanreFen.FennoVan.Core.Threading
{
  public class CancellationHandler : IDisposable
  {
    public CancellationToken GetToken()
    {
      lock(_lock)
      {
        if (_wasDisposed)
        {
          throw new ObjectDisposedException(objectName: "Cancellation Handler was disposed");
        }

        if (_tcs == null)
        {
          _tcs = new CancellationTokenSource();
        }

        return _tcs.Token;
      }
    }

    /// <summary>
    /// The linked token cancels when either the shared source or the external token cancels. The
    /// linked source is kept so that Cancel and Dispose can dispose it.
    /// </summary>
    public CancellationToken GetToken(CancellationToken external)
    {
      lock (_lock)
      {
        if (_wasDisposed)
        {
          throw new ObjectDisposedException(objectName: "Cancellation Handler was disposed");
        }

        if (_tcs == null)
        {
          _tcs = new CancellationTokenSource();
        }

        var linked = CancellationTokenSource.CreateLinkedTokenSource(_tcs.Token, external);
        _linkedSources.Add(linked);
        return linked.Token;
      }
    }

    public void Cancel()
    {
      lock(_lock)
      {
        if (_wasDisposed)
        {
          throw new ObjectDisposedException(objectName: "Cancellation Handler was disposed");
        }

        _tcs?.Cancel();
        _tcs?.Dispose();
        _tcs = null;

        foreach (var cts in _linkedSources)
        {
          cts.Dispose();
        }
        _linkedSources.Clear();
      }
    }

    /// <summary>
    /// Disposes without cancelling, so tokens already handed out are not signalled. Calling it
    /// again only clears empty state and sets the flag once more.
    /// </summary>
    public void Dispose()
    {
      lock(_lock)
      {
        _tcs?.Dispose();
        _tcs = null;

        foreach (var cts in _linkedSources)
        {
          cts.Dispose();
        }
        _linkedSources.Clear();

        _wasDisposed = true;
      }
    }

    private readonly object _lock = new object();
    private bool _wasDisposed = false;
    private CancellationTokenSource _tcs;
    private readonly List<CancellationTokenSource> _linkedSources = new List<CancellationTokenSource>();
  }
}
