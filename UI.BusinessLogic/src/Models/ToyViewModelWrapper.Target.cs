using System.Collections.Generic;
using GARSALIA.Data.Framework;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Models
{
	/// <summary>
	/// The wrapper's part that follows the wrapped view model: its state changes are shown again,
	/// its menu is offered; the wrapper keeps only its own visibility and highlight, and never
	/// restores or disposes the wrapped view model.
	/// </summary>
	public partial class ToyViewModelWrapper
	{
		public void OnComputed() => RaisePropertyChanged(nameof(IsValid));

		public void ComputingChanged() => RaisePropertyChanged(nameof(IsComputing));

		public void AdornerChanged()
		{
			RaisePropertyChanged(nameof(AdornmentIconResource));
			RaisePropertyChanged(nameof(AdornmentToolTip));
			RaisePropertyChanged(nameof(IsAdormentClickEnabled));
		}

		public void SetGraphicallyHighlighted(bool val)
		{
			IsGraphicallyHighlighted = val;
			RaisePropertyChanged(nameof(IsGraphicallyHighlighted));
		}

		public List<IUserAction> GetMenuItems() => TargetToyViewModel.GetMenuItems();

		public void RestoreContext(Toy toy, IFacade facade)
		{
		}

		public void Restore()
		{
		}

		public void Dispose(IFacade facade, bool hasGraphics = false) => Dispose();
	}
}
