/*
 * View model for a callout toy. It keeps the callout's position inside the callout overlay as
 * relative left/top values, serializes that position with the expansion state and an overlay flag,
 * and refreshes the overlay when the toy is wrapped or disposed. CommonInit registers a visibility
 * handler that pushes this view model to the graphics pane manager, and it also requests the wrap
 * callback. Only the toy-and-facade constructor and Restore call CommonInit; the deserialization
 * and copy constructors do not.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Mapping;
using UI.Data.Data;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
	public abstract class CalloutToyViewModelBase : ToyViewModel<CalloutToy>, IAppearInGraphics
	{
		/// <summary>
		/// Relative offsets within the overlay. The 0.1 defaults are restored when a stream lacks
		/// these keys.
		/// </summary>
		private double _viewRelativeLeft = 0.1;
		private double _viewRelativeTop = 0.1;
		private bool _initialOverlayPosition;
		/// <summary>
		/// Null when the toy's data or its view model is missing; released in OnDispose.
		/// </summary>
		private IDisposable _visibilityChangeToken;
		public readonly CalloutExpansionState _actualExpansionState;
		private bool _graphicsVisibilityOverride;

		#region Serialization

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Key names must match those read back in the deserialization constructor.
			info.AddValue("ViewRelativeLeft", _viewRelativeLeft);
			info.AddValue("ViewRelativeTop", _viewRelativeTop);
			info.AddValue("ExpansionState", _actualExpansionState);
			info.AddValue("InitialOverlayPosition", _initialOverlayPosition);
			base.GetObjectData(info, context);
		}

		public CalloutToyViewModelBase(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			if (!info.GetValue("ViewRelativeLeft", out _viewRelativeLeft))
				_viewRelativeLeft = 0.1;

			if (!info.GetValue("ViewRelativeTop", out _viewRelativeTop))
				_viewRelativeTop = 0.1;

			if (!info.GetValue("InitialOverlayPosition", out _initialOverlayPosition))
				_initialOverlayPosition = false;

			// Streams without ExpansionState fall back to the ViewExpanded flag: null gives
			// Normal, true gives Extended and false gives Collapsed.
			if (!info.GetValue("ExpansionState", out _actualExpansionState))
			{
				info.GetValue("ViewExpanded", out bool? viewExpanded);

				if (!viewExpanded.HasValue)
				{
					_actualExpansionState = CalloutExpansionState.Normal;
				}
				else
				{
					if (viewExpanded.Value)
					{
						_actualExpansionState = CalloutExpansionState.Extended;
					}
					else _actualExpansionState = CalloutExpansionState.Collapsed;
				}
			}
		}

		#endregion

		public CalloutToyViewModelBase(CalloutToy toy, IFacade facade) : base(toy, facade)
		{
			CommonInit();
		}

		public CalloutToyViewModelBase(CalloutToyViewModelBase source) : base(source)
		{
			// Set copies position and the overlay flag only; the readonly expansion state keeps
			// its default here.
			Set(source);
		}

		public void Set(CalloutToyViewModelBase source)
		{
			_viewRelativeLeft = source.ViewRelativeLeft;
			_viewRelativeTop = source.ViewRelativeTop;
			_initialOverlayPosition = source.InitialOverlayPosition;
		}

		void CommonInit()
		{
			// Without a toy there is nothing to register, and Toy.GetData would fail.
			if (Toy is null) return;

			// If the null-conditional chain stops early, the token stays null and no handler is
			// registered.
			_visibilityChangeToken = Toy.GetData()?.GetViewModel(Facade)?.EventManager.Register(ToyVmEvent.Visibility,
				() =>
				{
					_gfxPaneMgr?.UpdateGraphicsForObjects(this.Yield(), 999);
				});

			// The wrapped view model is cast to this base type, so a different wrapper type would
			// throw.
			Facade.OnToyWrapped(Toy, 
				tvm =>
				{
					((CalloutToyViewModelBase)tvm).RefreshOverlay();
				});
		}

		public bool InitialOverlayPosition
		{
			get
			{
				return _initialOverlayPosition;
			}
			set
			{
				_initialOverlayPosition = value;
			}
		}

		protected virtual void RefreshOverlay()
		{
			// A callout that sits under a drawing ancestor returns early; only one without such an
			// ancestor refreshes the main overlay.
			var parentDrawing = Toy.GetFirstHolderOfMe().FindDrawingAncestor();

			if ((parentDrawing is object))
				return;

			Facade.RequestRefresh(Facade.MainGraphicsViewModel?.CalloutOverlayViewModel as IRefreshable);
		}

		public override string IconResource => "CalloutIcon";

		public bool GraphicsVisibilityOverride
		{
			get => _graphicsVisibilityOverride;
			set
			{
				// Equal values return early, so no redundant change notification is raised.
				if (value == _graphicsVisibilityOverride)
					return;
				_graphicsVisibilityOverride = value;
				RaisePropertyChanged(nameof(GraphicsVisibilityOverride));
			}
		}

		/// <summary>
		/// Null when the data toy's view model does not implement ICalloutProvider.
		/// </summary>
		public ICalloutProvider DataVM => DataToy.GetViewModel(Facade) as ICalloutProvider;

        public ApplicationSettings Settings => OverwriteSettingsProfile<ApplicationSettings>.Instance;

        public double ViewRelativeLeft
		{
			get
			{
				return _viewRelativeLeft;
			}
			set
			{
				// Uses exact double equality, so any change, however tiny, raises a notification.
				if (value == _viewRelativeLeft)
					return;
				_viewRelativeLeft = value;
				RaisePropertyChanged("ViewRelativeLeft");
			}
		}

		public double ViewRelativeTop
		{
			get
			{
				return _viewRelativeTop;
			}
			set
			{
				if (value == _viewRelativeTop)
					return;
				_viewRelativeTop = value;
				RaisePropertyChanged("ViewRelativeTop");
			}
		}

		public double ViewHeight { get; set; }

		public double ViewWidth { get; set; }

		public abstract MetrologyBuildingToy DataToy { get; } // each subclass defines which toy it expects

		protected UI.Data.Data.ICalloutOverlayViewModel MainGraphicsCalloutOverlay => Facade.MainGraphicsViewModel?.CalloutOverlayViewModel;

		[Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "SelectableValueLabelLeft")]
        public SelectableValue<CalloutExpansionState> ExpansionState => ((CalloutCubbyViewModel)Facade.ViewModelForCubby(Toy.GetFirstHolderOfMe())).ExpansionState;

        protected override void OnDispose()
		{
			// The overlay refresh runs first, before the visibility registration is released and
			// before base disposal.
			RefreshOverlay();
			_visibilityChangeToken?.Dispose();

			base.OnDispose();
		}

		public override List<IUserAction> GetMenuItems()
		{
			var ret = base.GetMenuItems();
			// Graphics-fit actions are stripped from the inherited menu.
			ret.RemoveAll(ua => ua is GraphicsFitUserActionBase);
			return ret;
		}

		public override void Restore()
		{
			base.Restore();
			// Re-runs CommonInit so the visibility handler and the wrap callback are set up again
			// after the base restore.
			CommonInit();
		}
	}
}
