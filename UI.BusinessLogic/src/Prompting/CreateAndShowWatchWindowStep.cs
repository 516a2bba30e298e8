using GARSALIA.Geometry;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
	/// <summary>
	/// Always use this to create and show a Watch Window
	/// This function is required to avoid a race condition where a hanging reference remains
	/// to WatchWindows reset, multiple reattachments occur to hanging reference, memory leak.
	/// If the hanging refererence isn't capture by Copy then that will happen at End rather than OnBegin and this will fail.
	/// </summary>
	public class CreateAndShowWatchWindowStep : PromptStepBase
	{
		/// <summary>
		/// Shared list passed by reference. Copies of the step use the same list instance.
		/// </summary>
		private readonly List<IProjectionTarget> _projectionHolder;

		public CreateAndShowWatchWindowStep(List<IProjectionTarget> projectionHolder)
			: base()
		{
			_projectionHolder = projectionHolder;
		}

		protected override Interfaces.Prompting.IPromptStep OnMakeCopy()
		{
			return new CreateAndShowWatchWindowStep(_projectionHolder);
		}

		/// <summary>
		/// Creation happens on begin, so the projection list is read when the step starts, not when
		/// it is built.
		/// </summary>
		protected override async Task OnBegin()
		{
			var cmd = new AddWatchWindowToyCommand(_projectionHolder, Facade);
			await cmd.Run();

			var hud = Facade.InstManager.PrimaryHudModel;
			// Without a primary HUD the watch window is created but not shown.
			if (hud != null)
				WatchWindowManager.Show(cmd.NewToy, hud.Toy);
		}
	}
}
