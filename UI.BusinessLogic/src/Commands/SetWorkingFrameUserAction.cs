using GARSALIA.Data.Metrology;
using System;
using System.Linq;
using System.Threading.Tasks;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
	//UD: UI: Related FRS's, 3.1.1.14

	/// <summary>
	/// User action to make a frame toy the working frame.
	/// </summary>
	public class SetWorkingFrameUserAction : UserAction
	{
		protected override async Task OnExecute()
		{
			var frame = GetSingleSelectedNonWorkingFrameToy(Facade);
			if (frame != null)
			{
				var command = new SetWorkingFrameCommand(Facade, frame);
				await command.Run();
			}
		}

		protected override bool OnCanExecute()
		{
			return GetSingleSelectedNonWorkingFrameToy(Facade) != null;
		}

		public override string MenuTitle
		{
			get
			{
				return Localization.Strings.Make_Active_Frame;
			}
		}

		/// <summary>
		/// Get a single selected non working frame toy.
		/// </summary>
		/// <param name="facade"></param>
		/// <returns>a single frame toy.</returns>
		private FrameToy GetSingleSelectedNonWorkingFrameToy(IFacade facade)
		{
			// Non-frame toys in the context are ignored; exactly one frame must be selected.
			var selectedToys = ContextToys.OfType<FrameToy>().ToList();
			if (selectedToys.Count != 1)
				return null;

			var toy = selectedToys.First();
			// The current working frame is excluded, so the action is disabled when it is the
			// selected frame.
			if (toy != facade.Building.Converter.WorkingFrameToy)
				return toy;

			return null;
		}
	}
}
