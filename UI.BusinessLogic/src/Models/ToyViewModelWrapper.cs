/*
 * Wraps another toy view model so it can have its own visibility, selectability and validity while
 * other members forward to the wrapped TargetToyViewModel. The three local flags raise change
 * notifications only when the value actually changes, and selectable and valid start true.
 * Forwarding reads TargetToyViewModel on each access, so reassigning it redirects every forwarded
 * member.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.BusinessLogic.Models
{
	public partial class ToyViewModelWrapper : RefreshableVmBase,
		IToyViewModel,
		IExposeToy
	{
		public IToyViewModel TargetToyViewModel { get; set; }
		#region Properties

		private VisibilityState _visibilityState;
		private bool _isSelectable = true;
		private bool _isValid = true;

		#endregion

		public ToyViewModelWrapper( IToyViewModel tVmToWrap )
		{
			TargetToyViewModel = tVmToWrap;
		}

		#region IToyViewModel Implementation

		public VisibilityState VisibilityState
		{
			get => _visibilityState;
			set
			{
				if( value == _visibilityState )
					return;
				_visibilityState = value;
				RaisePropertyChanged();
			}
		}

		public bool IsSelectable
		{
			get => _isSelectable;
			set
			{
				if( value == _isSelectable )
					return;
				_isSelectable = value;
				RaisePropertyChanged();
			}
		}

		public bool IsValid
		{
			get => _isValid;
			set
			{
				if( value == _isValid )
					return;
				_isValid = value;
				RaisePropertyChanged();
			}
		}

		#endregion

		#region IExposeToy Implementation

		public Toy GetToy()
		{
			// Requires the wrapped view model to implement IExposeToy; otherwise the cast throws
			// InvalidCastException.
			return ( (IExposeToy)TargetToyViewModel ).GetToy();
		}

		#endregion

		public IFacade Facade => TargetToyViewModel.Facade;

		public string IconResource => TargetToyViewModel.IconResource;

		public ITextValue Name => TargetToyViewModel.Name;

		public string AdornmentToolTip => TargetToyViewModel.AdornmentToolTip;

		public string AdornmentIconResource => TargetToyViewModel.AdornmentIconResource;

		public System.Windows.Input.ICommand OnAdornmentClick => TargetToyViewModel.OnAdornmentClick;

		public bool IsAdormentClickEnabled => TargetToyViewModel.IsAdormentClickEnabled;

		public HashSet<IToyViewModel> GraphicItemsIAffect( RecursionSafety safety = null )
		{
			// The safety argument is passed on to the target.
			return TargetToyViewModel.GraphicItemsIAffect( safety );
		}

		public bool IsComputing
		{
			get => TargetToyViewModel.IsComputing;
			// Unlike the local flags, setting IsComputing changes the wrapped view model itself.
			set => TargetToyViewModel.IsComputing = value;
		}

		public bool IsFrozen { get; }

		public EventManager<ToyVmEvent> EventManager { get; }
		/// <summary>
		/// NameChangedByUser and the graphical flags below are kept on the wrapper only, with no
		/// change notification.
		/// </summary>
		public bool NameChangedByUser { get; set; }
		public bool IsGraphicallyHighlighted { get; set; }

		public bool IsGraphicalContext { get; set; }
		public bool IsGraphicallySelected { get; set; }
	}
}
