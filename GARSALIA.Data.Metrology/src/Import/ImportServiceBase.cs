/*
 * Holds the optional cancel token and progress sink for import services; either may be null, so
 * callers must null-check before use.
 */
using GARSALIA.Core;
using System.Threading;

namespace GARSALIA.Data.Metrology.Import
{
	public abstract class ImportServiceBase
	{
		protected CancellationTokenSource _cancelToken;
		protected IUpdateProgress _updateProgress;

		protected ImportServiceBase(CancellationTokenSource cancelToken = null, IUpdateProgress updateProgress = null)
		{
			_cancelToken = cancelToken;
			_updateProgress = updateProgress;
		}
	}
}
