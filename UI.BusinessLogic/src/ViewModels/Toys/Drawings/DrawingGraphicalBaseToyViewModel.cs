/*
 * Backs a drawing item that shows a graphics pane. It holds graphic settings that are serialized,
 * restored and copied from other drawing views. It works out which toys the pane draws from the
 * shown and hidden input buckets of the underlying toy. Camera moves, position changes, loading to
 * view and filter changes are all reported as PositionChanged through one lazily created event
 * manager. SetGraphicsPane has to run before filtering has any effect and before edit mode is
 * toggled, because OnEditModeChanged reads the pane without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Drawings;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
	[Serializable]
	public abstract class DrawingGraphicalBaseToyViewModel : DrawingItemBaseToyViewModel
	{
		protected GraphicSettings _graphicSettings;
		private EventManager<DrawingGraphicsEvent> _updateManager;
		protected IGraphicsPaneViewModel _graphicsPaneViewModel;
		private ButtonValue _editItemVisibility;

		#region Constructor
		protected DrawingGraphicalBaseToyViewModel(DrawingItemBase toy, IFacade facade)
			: base(toy, facade)
		{
		}

		protected DrawingGraphicalBaseToyViewModel(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// When no settings were stored, fall back to artistic display with perspective
			// projection. A separately stored CameraState entry, if present, then replaces the
			// camera in whichever settings were chosen.
			if (!info.GetValue("GraphicSettings", out _graphicSettings))
			{
				_graphicSettings = new GraphicSettings(GARSALIA.Graphics.DisplayMode.Artistic, GARSALIA.Graphics.Projection.Perspective);
			}
			if (info.GetValue("CameraState", out GARSALIA.Graphics.CameraState state))
				_graphicSettings.CameraState = state;
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("GraphicSettings", _graphicSettings);
			base.GetObjectData(info, context);
		}
		#endregion

		#region Properties
		public GraphicSettings GraphicSettings
		{
			get => _graphicSettings;
			set => _graphicSettings = value;
		}

		public override string IconResource => "DrawingIcon";

		[Property(Order = 20, Intersectable = true, PreferedTemplate = "ButtonNoLabel")]
		public ButtonValue EditItemVisibility
		{
			get
			{
				// The button is built once and cached. A click opens the visibility editor for
				// this drawing and returns no command.
				return _editItemVisibility ?? (_editItemVisibility = new ButtonValue(
					             null,
					             () => Strings.Edit_Visible_Items,
					             DisplayPropertyTooltip.None,
					             HorizontalAlignment.Center
				             )
				             {
					             OnUserClicked = () =>
					             {
						             var vm = new EditDrawingGraphicsVisibilityViewModel(Facade, this);
						             vm.ShowAndForget();
						             return (ICommandBase)null;
					             }
				             });
			}
		}

		public virtual CubbyViewModel RootCubbyVmForFilter => (CubbyViewModel)Facade.Root;
		#endregion

		/// <summary>
		/// Callouts, drawings and playlists never take part in graphics visibility filtering.
		/// </summary>
		public static bool IsToyValidForGraphicsVisibilityFilter(Toy toy)
		{
			if (toy is CalloutToy || toy is DrawingToy || toy is PlayList)
				return false;
			return true;
		}

		#region Public Methods
		public override void Restore()
		{
			base.Restore();
			// Settings are restored after the base restore, using the same facade.
			_graphicSettings.Restore(Facade);
		}
		
		/// <summary>
		/// Created on first access, so _updateManager stays null until something listens or fires.
		/// </summary>
		public EventManager<DrawingGraphicsEvent> UpdateManager => _updateManager ?? (_updateManager = new EventManager<DrawingGraphicsEvent>(DrawingGraphicsEvent.PositionChanged));

		public IGraphicsPaneViewModel GraphicsPaneViewModel => _graphicsPaneViewModel;

		/// <summary>
		/// Projects one world point into the pane's UI layout, sized to this item's Width and
		/// Height. It then offsets the result by Left and Top and applies TransformPoint, so a UI
		/// point (30,40) with Left 100 and Top 200 becomes (130,240) before the transform. The
		/// method returns null for a null point, a missing pane, or an empty conversion.
		/// </summary>
		public NVector2D GetAnchorPoint(NVector worldPoint)
		{
			if (worldPoint == null)
				return null;
			NPoint? uiPoint = GraphicsPaneViewModel?.GraphicsPane?.ConvertWorldToUILayout(worldPoint.Yield(), Width, Height)?.FirstOrDefault();
			if (uiPoint != null)
			{
				NVector2D topLeftpt = new NVector2D(Left + uiPoint.Value.x, Top + uiPoint.Value.y);
				return TransformPoint(topLeftpt);
			}
			return null;
		}
		
		public virtual void SetGraphicsPane(IGraphicsPaneViewModel paneViewModel, bool inReport)
		{
			_graphicsPaneViewModel = paneViewModel;
			// Reports never register the camera listener, so in a report only the filter is
			// computed.
			if (!inReport)
			{
				paneViewModel.EventManager.Register(GraphicsPaneEvent.CameraChanged, _ =>
				{
					UpdateManager.Fire(DrawingGraphicsEvent.PositionChanged);
				});
			}
			UpdateGraphicsFilter();
		}

		public override void Set(DrawingItemBaseToyViewModel source)
		{
			// A copy is made, so later camera or setting changes on either drawing do not affect
			// the other. Other source types keep the current settings.
			if (source is DrawingGraphicalViewToyViewModel drawingViewToyVm)
				_graphicSettings = new GraphicSettings(drawingViewToyVm.GraphicSettings);
			base.Set(source);
		}

		#endregion

		#region Private Methods
		public InputBucket ShownInputBucket => ((DrawingGraphicalBase)Toy).GetShownInputBucket();

		public InputBucket HiddenInputBucket => ((DrawingGraphicalBase)Toy).GetHiddenInputBucket();

		/// <summary>
		/// Yields null when the toy has no shown bucket, and callers treat that as everything
		/// visible.
		/// </summary>
		public IEnumerable<Toy> ToysInVisibleBucket => ShownInputBucket?.Children.OfType<Cubby>().Select(cubby => cubby.GetToy());

		public IEnumerable<Toy> ToysInHiddenBucket => HiddenInputBucket?.Children.OfType<Cubby>().Select(cubby => cubby.GetToy());
		
		/// <summary>
		/// Collects every toy view model that appears in graphics and resolves to Visible. The
		/// pane's filter is replaced, and PositionChanged fired, only when the set of members
		/// actually differs.
		/// </summary>
		private void UpdateGraphicsFilter()
		{
			if (_graphicsPaneViewModel != null)
			{
				var validToys = Facade.AllToyViewModels.Where(tVm => tVm is IAppearInGraphics).ToList();
				HashSet<IToyViewModel> toys = new HashSet<IToyViewModel>();
				
				foreach (var toyVmToConsider in validToys)
				{
					if (VisibilityStateForToyVm(toyVmToConsider, out _) == VisibilityState.Visible)
					{
						toys.Add(toyVmToConsider);
					}
				}

				bool changed = !_graphicsPaneViewModel.GraphicsPane.GetObjectFilter().SetEquals(toys);
					
				if (changed)
				{
					_graphicsPaneViewModel.GraphicsPane.SetObjectFilter(toys);
					UpdateManager.Fire(DrawingGraphicsEvent.PositionChanged);
				}
			}
		}

		/// <summary>
		/// The answer comes from two passes over the toy's cubby path, whose last entry is treated
		/// as the toy itself. The upward pass returns on the nearest entry found in a bucket; the
		/// shown bucket is checked first, so a toy in both buckets counts as Visible. If no entry
		/// is in a bucket, the downward pass judges each level from its children. A Hidden level
		/// above the toy gives AncestorHidden, and the toy's own level gives the final answer.
		/// </summary>
		public VisibilityState VisibilityStateForToyVm(IToyViewModel toyVmToConsider, out bool wasAncestorFoundInEitherBucket)
		{
			wasAncestorFoundInEitherBucket = true;
			var visibleToyList = ToysInVisibleBucket?.ToList();
			var hiddenToyList = ToysInHiddenBucket?.ToList();
			if (visibleToyList == null || hiddenToyList == null)
			{
				// Without both buckets there is nothing to filter by, so everything counts as
				// visible.
				return VisibilityState.Visible;
			}
			
			var toy = toyVmToConsider.GetToy();
			if (!IsToyValidForGraphicsVisibilityFilter(toy))
			{
				return VisibilityState.NotApplicable;
			}
		
			var toyPath = toy.GetPathAsCubbies();
			if (toyPath == null)
			{
				// A toy with no path to the root is treated as hidden.
				return VisibilityState.Hidden;
			}

			//go up from most specific ancestor
			for (var i = toyPath.Count - 1; i >= 0; i--)
			{
				toy = toyPath[i].GetToy();
				if (visibleToyList.Contains(toy))
				{
					//if it is visible anywhere above then it's visible here, done.
					return VisibilityState.Visible;
				}

				if (hiddenToyList.Contains(toy))
				{
					//if it's hidden at leaf node, we will do nothing. (visible state debatable. Invisible, mixed or hidden).  mixed does not apply at the leaf node.
					if (i == toyPath.Count - 1)
						return VisibilityState.Hidden;
					// Hidden higher up only, so the toy itself is reported as AncestorHidden
					// rather than Hidden.
					return VisibilityState.AncestorHidden;
				}
			}

			//So if we are here by exit of the loop, we can answer, visibility state is the same as the first tovToConsider's parent, and no ancestors were in either bucket
			wasAncestorFoundInEitherBucket = false;
			for (var i = 0; i < toyPath.Count; i++)
			{
				// For example, with path [A,B,C]: if A has a visible descendant but B has none, B
				// yields Hidden and the answer is AncestorHidden without C being checked.
				var state = DetermineVisibilityFromChildren(Facade.ViewModelForCubby(toyPath[i]));
				//last time in the loop, return last vis state no matter what it is, since it will be our final judgement
				if (i == toyPath.Count - 1)
				{
					return state;
				}
				
				//if un-ancestored ToyToCheck has hidden ancestor, then answer, is mixed
				if (state == VisibilityState.Hidden)
				{
					return VisibilityState.AncestorHidden;
				}
			}
			// Reached only when the path is empty.
			return VisibilityState.Hidden;
		}
		
		/// <summary>
		/// Depth-first search that returns Visible if this cubby's toy is in the shown bucket or
		/// any valid descendant resolves Visible. The first Visible or NotApplicable child ends the
		/// search, and a cubby with no such descendant is Hidden. The buckets are not materialized
		/// here, so each Contains enumerates the bucket again.
		/// </summary>
		private VisibilityState DetermineVisibilityFromChildren(ICubbyViewModel cubbyVm)
		{
			var visibleToys = ToysInVisibleBucket;
			var invisibleToys = ToysInHiddenBucket;
			if (visibleToys == null || invisibleToys == null)
			{
				return VisibilityState.Visible;
			}
            
            //if the cubby itself has already been explicitly marked visible, return
            if (visibleToys.Contains(cubbyVm.GetToy()))
	            return VisibilityState.Visible;
            
            //travel downward, considering all implications.
            foreach (var modal in cubbyVm.Children.OfType<ICubbyViewModel>())
            {
	            if (IsToyValidForGraphicsVisibilityFilter(modal.GetToy()))
	            {
		            var childVisState = DetermineVisibilityFromChildren(modal);
		            switch (childVisState)
		            {
			            case VisibilityState.Visible:
				            return VisibilityState.Visible;
			            case VisibilityState.NotApplicable:
				            return VisibilityState.NotApplicable;
		            }
	            }
            }
            return VisibilityState.Hidden;
		}
		#endregion
		public override void OnPositionChanged(bool sweep = false)
		{
			// Listeners are notified before the base class handles the move.
			UpdateManager.Fire(DrawingGraphicsEvent.PositionChanged);
			base.OnPositionChanged(sweep);
		}

		public override void OnLoadedToView()
		{
			UpdateManager.Fire(DrawingGraphicsEvent.PositionChanged);
			base.OnLoadedToView();
		}	

		protected override void OnDispose()
		{
			// Disposed only if it was ever created.
			_updateManager?.Dispose();
			base.OnDispose();
		}
		public override void ProcessorRefresh()
		{
			// The filter is recomputed on every processor refresh, and PositionChanged fires only
			// when the filter changed.
			UpdateGraphicsFilter();
			base.ProcessorRefresh();
		}

		#region IEditable
		public override bool CanEdit => true;
		public IDrawingEditControls ViewWithControls { get; set; }
		protected override double MaxWidth => 2400;
		protected override double MaxHeight => 2400;

		/// <summary>
		/// Requires both GraphicsPaneViewModel and ViewWithControls to be set. Entering edit mode
		/// clears the translator overrides to null, and leaving it forces them to false. Both
		/// branches then redraw every object in the current filter.
		/// </summary>
		public override void OnEditModeChanged()
		{
			var pane = GraphicsPaneViewModel.GraphicsPane;
			var translatorSet = pane.TranslatorSet;
		
			ViewWithControls.SetControlsVisibility(InEditMode);
		
			if (InEditMode)
			{
				translatorSet.SelectedOverride = null; //effectively bundles cannot be selected now, during EDIT mode
				translatorSet.HighlightedOverride = null; //effectively bundles cannot be highlighted now, during EDIT mode
				translatorSet.IsDeemphasizedOverride = null;
				pane.UpdateGraphicsForObjects(pane.GetObjectFilter(), 999);
			}
			else
			{
				// Saves the camera the user arranged while editing into the settings, which
				// GetObjectData serializes.
				GraphicSettings.CameraState = pane.GetCameraState();

				translatorSet.SelectedOverride = false; 
				translatorSet.HighlightedOverride = false;
				translatorSet.IsDeemphasizedOverride = false;
				
				pane.UpdateGraphicsForObjects(pane.GetObjectFilter(), 999);
			}
			
			base.OnEditModeChanged();
		}
		#endregion

		public override void OnFirstWrap()
		{
			// Finds callouts anywhere under this item's parent that are anchored to this item and
			// re-positions their view models. The as cast can yield null, hence the
			// null-conditional call.
			var anchoredCallouts = ((DrawingGraphicalBase)Toy).GetParent().GetSpecificDescendentToys<DrawingCallout>().Where(d=> d.GetDrawingItemForAnchor() == Toy).Select(c => Facade.ViewModelForToy(c) as DrawingCalloutToyViewModel);
			foreach (var caller in anchoredCallouts)
				caller?.SetRelativePosition();
			base.OnFirstWrap();
		}
	}
}
