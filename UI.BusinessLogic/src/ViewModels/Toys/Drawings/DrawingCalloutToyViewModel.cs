/*
 * This view model places a drawing callout box next to a graphical view and tracks two points:
 * GraphicsAnchor, the point in the view that the callout refers to, and CalloutAnchor, the
 * transformed corner of the callout box nearest that point. SetAnchors computes both points and
 * the AnchorVisible flag. It runs whenever the callout moves and, while the callout is loaded into
 * a view, whenever the graphical view's update manager raises PositionChanged. The subscription
 * token lives in _graphicsUpdateToken and is released on unload or dispose. The anchors and the
 * flag are serialized with the base state and copied by Set, and MakeCopy builds a new
 * DrawingCallout bound to the same anchor drawing item.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.GraphicsPanes;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
 using UI.BusinessLogic.DisplayProperties;
 using UI.BusinessLogic.Facade;
 using UI.BusinessLogic.Mapping;
 using UI.BusinessLogic.ViewModels.Toys;
 using UI.BusinessLogic.ViewModels.Toys.Drawings;
 using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
 using UI.Interfaces.UI;
 using UI.Injection;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
    /// <summary>
    /// Class containing UI elements for a drawing callout
    /// </summary>
    [Serializable]
    public class DrawingCalloutToyViewModel : DrawingItemWithToyViewModel
    {
        /// <summary>
        /// Token returned when SetAnchors is registered with the graphical view's update manager;
        /// it stays null when no registration took place.
        /// </summary>
        private IDisposable _graphicsUpdateToken;
        private bool _anchorVisible;

        /// <summary>
        /// Both anchors start as default vectors, so they are non-null before SetAnchors or
        /// deserialization assigns them.
        /// </summary>
        private NVector2D _calloutAnchor = new NVector2D();
        private NVector2D _graphicsAnchor = new NVector2D();
        
        /// <summary>
        /// Deserialization constructor
        /// </summary>
        protected DrawingCalloutToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Anchors are read back as plain objects and converted by the IVector2DHelper resolved
            // from the container. The key names must match those written in GetObjectData.
            var vec = IoC.GetInstance<IVector2DHelper>();
            info.GetValue("CalloutAnchor", out object value);
            _calloutAnchor = vec.ToNVector2D(value);
            info.GetValue("GraphicsAnchor", out  value);
            _graphicsAnchor = vec.ToNVector2D(value);
            info.GetValue("AnchorVisible", out _anchorVisible);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys written here are the ones the deserialization constructor reads back;
            // renaming one side alone breaks loading.
            info.AddValue("CalloutAnchor", _calloutAnchor);
            info.AddValue("GraphicsAnchor", _graphicsAnchor);
            info.AddValue("AnchorVisible", _anchorVisible);
            base.GetObjectData(info, context);
        }
         
        public override string IconResource => "DrawingIcon";

        public DrawingCalloutToyViewModel(DrawingCallout toy, IFacade facade) : base(toy, facade)
        {
            
            
        }

        /// <summary>
        /// Shares the source's toy and facade, then copies the anchors and base state through Set.
        /// </summary>
        public DrawingCalloutToyViewModel(DrawingCalloutToyViewModel source) : this((DrawingCallout)source.Toy, source.Facade)
        {
            Set(source);
        }

        /// <summary>
        /// Re-evaluated on every access. It is null when the callout has no anchor drawing item, or
        /// when that item's view model is not a DrawingGraphicalBaseToyViewModel.
        /// </summary>
        public DrawingGraphicalBaseToyViewModel GraphicalViewToyViewModel => ((DrawingCallout)Toy).GetDrawingItemForAnchor()?.GetViewModel(Facade) as DrawingGraphicalBaseToyViewModel;

        public ICalloutProvider DataVM => (ItemToyViewModel as CalloutToyViewModelBase)?.DataVM;
        public CalloutToyViewModelBase CalloutVm => ItemToyViewModel as CalloutToyViewModelBase;

        /// <summary>
        /// Resolves the cubby view model of the toy's Data prescribed child. The direct cast throws
        /// if that view model has another type.
        /// </summary>
        public CalloutCubbyViewModel CalloutCubbyVm => (CalloutCubbyViewModel) Facade.ViewModelForCubby(((DrawingCallout)Toy).GetPrescribedChild((int)StockChildIds.Data));

        [Property(Group.None, true, MappingConstants.DefaultPriority, PreferedTemplate = "SelectableValueLabelLeft")]
        public SelectableValue<CalloutExpansionState> ExpansionState => CalloutCubbyVm?.ExpansionState;

        public override LengthValue WidthValue
        {

            get
            {
                // Created on first access. Its EnabledCheck always returns false, so the width
                // value is reported as disabled.
                if (_widthValue == null)
                {
                    _widthValue = GetWidthValue();
                    _widthValue.EnabledCheck = () => false;
                }

                return _widthValue;
            }
        }

        public override LengthValue HeightValue
        {
            get
            {
                if (_heightValue == null)
                {
                    // As with the width, the height value is built once and always reports itself
                    // disabled.
                    _heightValue = GetHeightValue();
                    _heightValue.EnabledCheck = () => false;
                }
                return _heightValue;
            }
        }


        /// <summary>
        /// Anchors are recomputed from the new position before the base class handles the move.
        /// </summary>
        public override void OnPositionChanged(bool sweep = false)
        {
            SetAnchors();
            base.OnPositionChanged(sweep);
        }

        protected override void OnDispose()
        {
            _graphicsUpdateToken?.Dispose();
            base.OnDispose();
        }

        public override void OnLoadedToView()
        {
            // The callout may have no graphical view and UpdateManager may be null; in either
            // case no subscription is kept.
            _graphicsUpdateToken = GraphicalViewToyViewModel?.UpdateManager
             ?.Register(DrawingGraphicsEvent.PositionChanged, SetAnchors);
        }

        public override void OnUnloadedFromView()
        {
            // Disposing the token stops SetAnchors from running on later view position changes.
            _graphicsUpdateToken?.Dispose();
        }

        public NVector2D CalloutAnchor
        {
            get => _calloutAnchor;
            set
            {
                _calloutAnchor = value;
                RaisePropertyChanged(nameof(CalloutAnchor));
            }
        }

        public NVector2D GraphicsAnchor
        {
            get => _graphicsAnchor;
            set
            {
                _graphicsAnchor = value;
                RaisePropertyChanged(nameof(GraphicsAnchor));
            }
        }

        /// <summary>
        /// The setter raises no change notification; SetAnchors raises it explicitly once it
        /// finishes.
        /// </summary>
        public bool AnchorVisible
        {
            get => _anchorVisible;
            set => _anchorVisible = value;
        }

        public void SetAnchors()
        {

            // Comparing with false means a missing view, pane or filter leaves the result null,
            // and the code falls through to the next branch. The anchor is hidden only when a
            // filter exists and excludes the target toy's view model.
            if (((GraphicalViewToyViewModel as DrawingGraphicalViewToyViewModel)?.GraphicsPaneViewModel?.GraphicsPane?.GetObjectFilter().Contains(Facade.ViewModelForToy(this.DataVM?.CalloutInfo?.TargetToy)) == false))
            {
                AnchorVisible = false;

            }
            else if (GraphicalViewToyViewModel != null && !Double.IsNaN(Width) && !Double.IsNaN(Height))
            {
                // This branch needs a graphical view and a non-NaN Width and Height. If
                // GetAnchorPoint returns null, both anchors and AnchorVisible keep their previous
                // values.
                NVector2D anchor = GraphicalViewToyViewModel.GetAnchorPoint(this.DataVM?.CalloutInfo?.GetAnchor());
                if (anchor != null)
                {

                    GraphicsAnchor = anchor;
                    
                    CalloutAnchor = GetCalloutAttachPoint(GraphicsAnchor);
                    // Bounds are inclusive. Example: with view Left 100 and Width 200, the anchor
                    // is visible only for x from 100 to 300, and the same test applies to y.
                    AnchorVisible = (GraphicsAnchor.x >= GraphicalViewToyViewModel.Left &&
                                   GraphicsAnchor.x <= GraphicalViewToyViewModel.Left + GraphicalViewToyViewModel.Width && GraphicsAnchor.y >= GraphicalViewToyViewModel.Top && GraphicsAnchor.y <= GraphicalViewToyViewModel.Top + GraphicalViewToyViewModel.Height);
                }
            }
            else
            {
                AnchorVisible = false;
            }

            // Notifications fire on every path, including for AnchorVisible, whose setter raises
            // none itself.
            RaisePropertyChanged(nameof(GraphicsAnchor));
            RaisePropertyChanged(nameof(CalloutAnchor));
            RaisePropertyChanged(nameof(AnchorVisible));
        }

        private NVector2D GetCalloutAttachPoint(NVector2D graphicsAnchor)
        {
            // The rectangle is the callout's own bounds. Example: a callout at (10,10) sized 50x20
            // with a graphics anchor at (100,0) gives the nearest corner (60,10), which is then
            // passed through TransformPoint.
            NRectangle rect = new NRectangle(new NVector2D(Left, Top), new NFreeVector2D(Width, Height));

            NVector2D p = rect.FindClosestVertex(new NVector2D(graphicsAnchor.x, graphicsAnchor.y));

            if (p == null) return new NVector2D();

            return TransformPoint(p);
        }

        public override void InitializePositionAndSize()
        {
            // Skipped in unit tests and when no graphical view exists; otherwise the position is
            // derived from the callout's relative placement.
            if (!Globals.InUnitTest && GraphicalViewToyViewModel != null)
            {
                FirstWrap = false;
                SetRelativePosition();
            }
        }

        /// <summary>
        /// Converts the callout's relative view position into drawing coordinates. Example:
        /// ViewRelativeTop 0.25, view Height 400 and Top 50 give Top 150. When CalloutVm is not yet
        /// available, the method re-runs itself once the items toy is wrapped, or returns if there
        /// is no items toy.
        /// </summary>
        public void SetRelativePosition()
        {
            if (CalloutVm == null)
            {
                var itemsToy = (Toy as DrawingItemWithToy)?.GetItemsToy();
                if (itemsToy == null)
                    return;
                Facade.OnToyWrapped(itemsToy, toyVm => SetRelativePosition());
                return;
            }

            Top = CalloutVm.ViewRelativeTop * GraphicalViewToyViewModel.Height + GraphicalViewToyViewModel.Top;
            Left =  CalloutVm.ViewRelativeLeft * GraphicalViewToyViewModel.Width + GraphicalViewToyViewModel.Left;
        }

        public override void Set(DrawingItemBaseToyViewModel source)
        {
            // Only a callout source contributes anchor state; base.Set runs for every source
            // afterwards.
            if (source is DrawingCalloutToyViewModel calloutTVM)
            {
                CalloutAnchor = calloutTVM.CalloutAnchor;
                GraphicsAnchor = calloutTVM.GraphicsAnchor;
                AnchorVisible = calloutTVM.AnchorVisible;
            }

            base.Set(source);

        }

        public override DrawingItemCopyContainer MakeCopy()
        {
            var container = new DrawingCalloutCopyContainer();
            DrawingCallout dToy = (DrawingCallout)Toy;
            // Creating the instance from GetType() copies a derived callout as its own type. That
            // runtime type must have a public constructor taking a single instance of this class.
            container.ViewModel = (DrawingCalloutToyViewModel)Activator.CreateInstance(GetType(), new object[] { this });
            container.SourceCallout = dToy.GetCalloutToy();

            // The new toy carries only the name and the anchor item. The source callout toy and
            // the expansion state travel in the container.
            DrawingCallout newToy = new DrawingCallout
            {
                Name = Toy.Name,
            };

            newToy.SetDrawingItemForAnchor(dToy.GetDrawingItemForAnchor());
            container.Toy = newToy;
            // CalloutCubbyVm must be non-null here, or this line throws.
            container.ExpansionState = CalloutCubbyVm.ActualExpansionState;

            return container;
        }
    }

    /// <summary>
    /// Extends the generic copy container with the callout-specific data that MakeCopy fills in.
    /// </summary>
    public class DrawingCalloutCopyContainer : DrawingItemCopyContainer
    {
        public CalloutExpansionState ExpansionState { get; set; }

        public CalloutToy SourceCallout { get; set; }
    }
}
