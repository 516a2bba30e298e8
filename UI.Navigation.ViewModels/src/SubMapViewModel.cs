/*
 * Exported as a sub panel, it reuses the property map's building but routes each Rebuild through a
 * one-slot semaphore, so overlapping rebuilds wait their turn instead of interleaving token
 * cleanup and map creation.
 */
using GARSALIA.Core;
using UI.Interfaces.Data;
using UI.Interfaces.Settings;
using System.Composition;

namespace UI.Navigation.ViewModels
{
	[Export(typeof(ISubPanel))]
	public class SubMapViewModel : PropertyMapViewModel, ISubPanel
	{
		public SubMapViewModel(IFacade facade) : base(facade)
		{
		}

		/// <summary>
		/// Allows one Rebuild at a time for this panel.
		/// </summary>
		private readonly System.Threading.SemaphoreSlim semaphore = new System.Threading.SemaphoreSlim(1);

		protected override async System.Threading.Tasks.Task Rebuild()
		{
			await semaphore.WaitAsync();
			try
			{
				_refreshTokens.ToList().ForEach(t => t?.Dispose());
				_refreshTokens.Clear();
				_multiProperties.Clear();
				await InnerRebuild();
			}
			finally
			{
				// Releasing in finally means a failing InnerRebuild cannot leave later rebuilds
				// waiting forever.
				semaphore.Release();
			}
		}
	}
}
