/*
 * Keeps the position, size, rotation, scale, stacking order and selection state of one item on a
 * drawing page, and turns these between the page's pixel-like units and inch values for the
 * property editor. Setters raise change notifications. Geometry setters also call
 * OnPositionChanged, a virtual hook that only issues an undoable move command when called with
 * sweep set to true. The parent drawing's view model is looked up on demand and supplies the page
 * size, margins and working-space offset. These drive initial placement and unit conversion. Copy
 * support builds a new view model from an existing one, offset slightly, plus a new item toy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Injection;
using HorizontalAlignment = UI.BusinessLogic.DisplayProperties.HorizontalAlignment;
using VerticalAlignment = UI.Interfaces.UI.VerticalAlignment;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
	[Serializable]
    public class DrawingItemBaseToyViewModel : ToyViewModel<DrawingItemBase>
    {
        #region Construction / Destruction

        /// <summary>
        /// Restores the serialized fields directly rather than through the setters, so no change
        /// notifications or OnPositionChanged calls happen during deserialization; a restored item
        /// is treated as already wrapped.
        /// </summary>
        protected DrawingItemBaseToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue("Top", out _top);
            info.GetValue("Left", out _left);
            info.GetValue("Width", out _width);
            info.GetValue("Height", out _height);
            info.GetValue("ZIndex", out _zIndex);
            info.GetValue("Angle", out _angle);
            info.GetValue("ScaleX", out _scaleX);
            info.GetValue("ScaleY", out _scaleY);

	        FirstWrap = false;
        }

        /// <summary>
        /// Writes the same eight keys the deserialization constructor reads, before the base class
        /// adds its own data.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Top", _top);
            info.AddValue("Left", _left);
            info.AddValue("Width", _width);
            info.AddValue("Height", _height);
            info.AddValue("ZIndex", _zIndex);
            info.AddValue("Angle", _angle);
            info.AddValue("ScaleX", _scaleX);
            info.AddValue("ScaleY", _scaleY);

            base.GetObjectData(info, context);
        }

        public override string IconResource => "DrawingIcon";

        /// <summary>
        /// A freshly wrapped item goes to the top of the stacking order and gets a default size and
        /// placement from the parent page.
        /// </summary>
        public DrawingItemBaseToyViewModel(DrawingItemBase toy, IFacade facade) 
            : base(toy, facade)
        {
            FirstWrap = true;
            InitializeZIndex();
            InitializePositionAndSize();
        }

        /// <summary>
        /// Set copies the source's ZIndex, but InitializeZIndex then replaces it, so the copy lands
        /// above every existing item. Position and size come only from the source.
        /// </summary>
        public DrawingItemBaseToyViewModel(DrawingItemBase toy, IFacade facade, DrawingItemBaseToyViewModel source)
            : base(toy, facade)
        {
            Set(source);
            FirstWrap = false;
            InitializeZIndex();
        }

        /// <summary>
        /// The index equals the current item count, so with 3 items already on the drawing the new
        /// one gets 3; with no parent drawing it is 0.
        /// </summary>
        private void InitializeZIndex()
        {
            ZIndex = GetDrawingToyViewModel()?.DrawingItems.Count ?? 0;
        }

        #endregion Construction/Destruction

        /// <summary>
        /// An explicit cast throws if the wrapped ancestor is some other type; callers use ?. on
        /// the result, treating null as "no drawing parent".
        /// </summary>
        public DrawingToyViewModel GetDrawingToyViewModel()
        {
            return (DrawingToyViewModel)Facade.WaitForToyToBeWrapped(Toy.FindDrawingAncestor());
        }

        
        private bool _isSelected;
        
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged();
                }
            }
        }

        private bool _selectable = true;

        public bool Selectable
        {
            get => _selectable;
            set
            {
                if (_selectable == value)
                    return;
                _selectable = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// A new command instance is built on every read of this property.
        /// </summary>
        public DelegateCommand OnEyeballClicked => new DelegateCommand(() =>
        {
            var drvm = Facade.ViewModelForToy(Toy.FindDrawingAncestor()) as DrawingToyViewModel;
            if (drvm == null)
                return;

            // Visible or partially visible items get hidden; any other state is made visible.
            var visibility = VisibilityState == VisibilityState.Visible
                             || VisibilityState == VisibilityState.PartiallyVisible
                ? VisibilityState.Hidden
                : VisibilityState.Visible;

            // When this item is selected, the toggle applies to every selected item in the
            // drawing; otherwise only to this toy.
            var command = new SetVisibilityCommand(Facade, IsSelected ? drvm.DrawingItems.Where(di => di.IsSelected).Select(di => di.Toy) : Toy.Yield(), visibility);
            command.Run();
        });


		/// <summary>
		/// The setter raises the notification before calling OnEditModeChanged, so overrides see
		/// the new value already stored.
		/// </summary>
		private bool _inEditMode;
		public bool InEditMode
		{
			get => _inEditMode;
			set
			{
				if (_inEditMode == value)
					return;
				_inEditMode = value;
				RaisePropertyChanged();
				OnEditModeChanged();
			}
		}

		public virtual bool CanEdit => false;

		/// <summary>
		/// Empty hook for subclasses that react to entering or leaving edit mode.
		/// </summary>
		public virtual void OnEditModeChanged()
		{
		}

		/// <summary>
		/// Converts internal units to inches at 96 units per inch; for example, 144 units read as
		/// 1.5 inches.
		/// </summary>
		const double UnitsToInches = 1d / 96;

		private Thickness DrawingMargin => GetDrawingToyViewModel()?.WorkingSpace ?? new Thickness();


		/// <summary>
		/// The anchor decides which point of the item TopValue and LeftValue report. A refresh of
		/// this view model is requested after it changes.
		/// </summary>
		private AnchorPosition _anchorPos;
		public AnchorPosition AnchorPos
		{
			get => _anchorPos;
			set
			{
				if (_anchorPos == value)
					return;
				_anchorPos = value;
				RaisePropertyChanged();
				Facade.RequestRefresh(this);
			}
		}


		private double _top = 50;
		public double Top
		{
			get => _top;
			set
			{
				// Differences below 1e-14 count as no change, so nothing is raised or hooked.
				if (Math.Abs(_top - value) < 1e-14)
					return;
				_top = value;
				RaisePropertyChanged();
				OnPositionChanged();
			}
        }

        /// <summary>
        /// Vertical distance from the item's top edge to the anchor point: full height for bottom
        /// anchors, half for middle anchors, zero for top anchors.
        /// </summary>
        private double TopAnchorOffset()
        {
            if (AnchorPos == AnchorPosition.BottomLeft
                || AnchorPos == AnchorPosition.BottomCenter
                || AnchorPos == AnchorPosition.BottomRight)
                return Height;

            if (AnchorPos == AnchorPosition.MiddleLeft
                || AnchorPos == AnchorPosition.Center
                || AnchorPos == AnchorPosition.MiddleRight)
                return Height / 2;

            return 0;
        }

        /// <summary>
        /// Changing the factor re-raises Top, Left, Width and Height so bindings re-read them,
        /// though their stored values are unchanged.
        /// </summary>
        private double _displayFactor = 1.0;

        public double DisplayFactor
        {
            get => _displayFactor;
            set
            {
                if (value.IsEqualWithinTolerance(_displayFactor))
                    return;
                _displayFactor = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Top));
                RaisePropertyChanged(nameof(Left));
                RaisePropertyChanged(nameof(Width));
                RaisePropertyChanged(nameof(Height));
                OnPositionChanged();
            }
        }

        private LengthValue _topValue;

		/// <summary>
		/// Reports the anchor point's distance from the working-space top in inches. Example: Top
		/// 146, Height 96, centre anchor, margin top 50 gives (146 + 48 − 50) / 96 = 1.5. Writing
		/// 1.5 reverses this: 1.5 × 96 − 48 + 50 = 146.
		/// </summary>
		[Refreshable]
        public LengthValue TopValue
        {
            get
            {
                if (_topValue == null)
                {
                    _topValue = new LengthValue(() => Facade, null,
                        DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => (Top + TopAnchorOffset()
                                            - DrawingMargin.Top) * UnitsToInches,
                        CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade,
                            this.GetPropOrField(nameof(Top)), Toy, v => v, value / UnitsToInches
                                                                           - TopAnchorOffset()
                                                                           + DrawingMargin.Top)
                    };
                }

                return _topValue;
            }
        }

        private double _left = 50;
		public double Left
        {
            get => _left;
			set
			{
				if (Math.Abs(_left - value) < 1e-14)
					return;
				_left = value;
				RaisePropertyChanged();
				OnPositionChanged();
			}
        }

        /// <summary>
        /// Horizontal counterpart of TopAnchorOffset: full width for right anchors, half for centre
        /// anchors, zero for left ones.
        /// </summary>
        private double LeftAnchorOffset()
        {
            if (AnchorPos == AnchorPosition.TopRight
                || AnchorPos == AnchorPosition.MiddleRight
                || AnchorPos == AnchorPosition.BottomRight)
                return Width;

            if (AnchorPos == AnchorPosition.TopCenter
                || AnchorPos == AnchorPosition.Center
                || AnchorPos == AnchorPosition.BottomCenter)
                return Width / 2;

            return 0;
        }

        private LengthValue _leftValue;

		/// <summary>
		/// Same conversion as TopValue along the horizontal axis, using LeftAnchorOffset and the
		/// working-space left margin.
		/// </summary>
		[Refreshable]
        public LengthValue LeftValue
        {
            get
            {
                if (_leftValue == null)
                {
                    _leftValue = new LengthValue(() => Facade, null,
                        DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => (Left + LeftAnchorOffset() - DrawingMargin.Left)
											* UnitsToInches,
                        CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade,
                            this.GetPropOrField(nameof(Left)), Toy, v => v,
                            value / UnitsToInches - LeftAnchorOffset()
                            + DrawingMargin.Left)
                    };
                }

                return _leftValue;
            }
        }

        /// <summary>
        /// Subclasses may cap the width; the base allows any width.
        /// </summary>
        protected virtual double MaxWidth => double.PositiveInfinity;

        private double _width = double.NaN;

		public double Width
        {
            get => _width;
			set
			{
				if (Math.Abs(_width - value) < 1e-14)
					return;
				_width = value;
				// The cap is applied after the equality check, so writing an oversized value
				// stores MaxWidth instead.
				if (_width > MaxWidth)
					_width = MaxWidth;
				RaisePropertyChanged();
				OnPositionChanged();
			}
        }

        protected LengthValue _widthValue;
        [Refreshable]
        public virtual LengthValue WidthValue => _widthValue ?? (_widthValue = GetWidthValue());

        /// <summary>
        /// Width in inches with no anchor or margin adjustment. With LockAspectRatio, one command
        /// sets both sides. Example: a 192 × 96 item set to 3 inches gets width 288 and height 3 ×
        /// 0.5 × 96 = 144.
        /// </summary>
        protected LengthValue GetWidthValue()
        {
            return new LengthValue(() => Facade, null,
                DisplayPropertyTooltip.None, false)
            {
                DataSource = () => Width * UnitsToInches,
                CommandWhenChanged = value =>
                {
                    var widthCommand = new SetViewModelPropertyCommand(Facade,
                        this.GetPropOrField(nameof(Width)), Toy, v => v, value / UnitsToInches);
                    // The height is computed from the ratio before either command runs, so it uses
                    // the old width and height.
                    if (LockAspectRatio)
                    {
                        var heightCommand = new SetViewModelPropertyCommand(Facade,
                            this.GetPropOrField(nameof(Height)), Toy, v => v,
                            value * (Height / Width) / UnitsToInches);
                        return new MultiCommand(Facade, new List<ICommandBase> {widthCommand, heightCommand});
                    }

                    return widthCommand;
                }
            };
        }

        public virtual bool LockAspectRatio { get; set; } = false;

        protected virtual double MaxHeight => double.PositiveInfinity;

        private double _height = double.NaN;

		public double Height
        {
            get => _height;
			set
			{
				if (Math.Abs(_height - value) < 1e-14)
					return;
				_height = value;
				if (_height > MaxHeight)
					_height = MaxHeight;
				RaisePropertyChanged();
				OnPositionChanged();
			}
        }

        protected LengthValue _heightValue;
		[Refreshable]
        public virtual LengthValue HeightValue => _heightValue ?? (_heightValue = GetHeightValue());

        /// <summary>
        /// Mirror of GetWidthValue, with height leading and width scaled by the current
        /// width-to-height ratio.
        /// </summary>
        protected LengthValue GetHeightValue()
        {
            return new LengthValue(() => Facade, null,
                DisplayPropertyTooltip.None, false)
            {
                DataSource = () => Height * UnitsToInches,
                CommandWhenChanged = value =>
                {
                    var heightCommand = new SetViewModelPropertyCommand(Facade,
                        this.GetPropOrField(nameof(Height)), Toy, v => v, value / UnitsToInches);
                    // As with width, the ratio is read from the current size before the commands
                    // are run.
                    if (LockAspectRatio)
                    {
                        var widthCommand = new SetViewModelPropertyCommand(Facade,
                            this.GetPropOrField(nameof(Width)), Toy, v => v,
                            value * (Width / Height) / UnitsToInches);

                        return new MultiCommand(Facade, new List<ICommandBase> {heightCommand, widthCommand});
                    }

                    return heightCommand;
                }
            };
        }

        private double _angle;

		public double Angle
        {
            get => _angle;
			set
			{
				if (Math.Abs(_angle - value) < 1e-14)
					return;
				_angle = value;
				RaisePropertyChanged();
				OnPositionChanged();
			}
        }

        private double _scaleX = 1;
        public double ScaleX
        {
            get => _scaleX;
            set
            {
                if (Math.Abs(_scaleX - value) < 1e-14)
                    return;
                _scaleX = value;
                RaisePropertyChanged();
                OnPositionChanged();
            }
        }

        private double _scaleY = 1;
        public double ScaleY
        {
            get => _scaleY;
            set
            {
                if (Math.Abs(_scaleY - value) < 1e-14)
                    return;
                _scaleY = value;
                RaisePropertyChanged();
                OnPositionChanged();
            }
        }

        private int _zIndex;
        
        public int ZIndex
        {
            get => _zIndex;
            set
            {
                if (_zIndex == value)
                    return;
                _zIndex = value;
                RaisePropertyChanged();
            }
        }

		/// <summary>
		/// Hands the point to the injected transformer together with Angle and the item's centre,
		/// (Left + Width/2, Top + Height/2).
		/// </summary>
		protected NVector2D TransformPoint(NVector2D pointFrom)
		{
			return IoC.GetInstance<ITransformer>()
				.TransformPoint(pointFrom, Angle, Left + Width / 2, Top + Height / 2);
		}


		/// <summary>
		/// Property setters call this with sweep false, which does nothing here. Only a sweep call
		/// with a drawing parent runs the move command, pairing current geometry with the Old*
		/// values.
		/// </summary>
		public virtual void OnPositionChanged(bool sweep = false)
		{
            if (sweep && GetDrawingToyViewModel() != null)
			{
				var command = new SetDrawingItemPositionAndSizeCommand(Facade, Toy,
					Top, Left, Width, Height, Angle,
					OldTop, OldLeft, OldWidth, OldHeight, OldAngle);
				command.Run();
			}
		}

		/// <summary>
		/// Snapshot of the geometry before an interactive change; filled by SavePositionForCommand
		/// and used as the undo side of the move command.
		/// </summary>
		public double OldLeft { get; set; }
		public double OldTop { get; set; }
		public double OldWidth { get; set; }
		public double OldHeight { get; set; }
		public double OldAngle { get; set; }

		/// <summary>
		/// Must be called before a move or resize starts; otherwise OnPositionChanged(true) records
		/// whatever Old* values were left from an earlier call.
		/// </summary>
		public void SavePositionForCommand()
		{
			OldLeft = Left;
			OldTop = Top;
			OldWidth = Width;
			OldHeight = Height;
			OldAngle = Angle;
		}

		/// <summary>
		/// True only for items created by the plain constructor; the copy and deserialization paths
		/// set it to false.
		/// </summary>
		public bool FirstWrap { get; set; }

		public virtual void OnFirstWrap()
		{
		}

		public virtual void OnLoadedToView()
		{
		}

		public virtual void OnUnloadedFromView()
		{
		}

		public virtual void InitializePositionAndSize()
        {
            CalculatePositionAndSize();
        }

		/// <summary>
		/// Does nothing without a drawing parent. Otherwise it fills missing sizes from the page
		/// minus margins, optionally shrinks to fit, then aligns within the page offset by the
		/// working space.
		/// </summary>
		public void CalculatePositionAndSize(HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center, VerticalAlignment verticalAlignment = VerticalAlignment.Center, bool maintainAspect = false)
		{
			var drvm = GetDrawingToyViewModel();
            if (drvm == null)
            {
                //everything below in this method will never work when there is no drawing parent
                return;
            }
			var thickness = IoC.GetInstance<IThicknessService>().ToThickness(drvm.PageMargin);

			// Twice the top margin and twice the left margin are subtracted; for PageHeight 1100
			// and a top margin of 50, pageHeight is 1000.
			double pageHeight = drvm.PageHeight - 2 * thickness.Top;
			double pageWidth = drvm.PageWidth - 2 * thickness.Left;

			// NaN is the initial size, so a new item takes the full usable height.
			if (double.IsNaN(Height) || double.IsInfinity(Height))
				Height = pageHeight;
			// Full-height items shrink to three quarters for top or bottom alignment; for example,
			// 1000 becomes 750.
			if (Height.IsEqualWithinTolerance(pageHeight))
			{
				if (verticalAlignment == VerticalAlignment.Top || verticalAlignment == VerticalAlignment.Bottom)
					Height *= .75;
			}

			if (double.IsNaN(Width) || double.IsInfinity(Width))
				Width = pageWidth;
			// Full-width items shrink to three quarters for centre or right alignment, but not for
			// left alignment.
			if (Width.IsEqualWithinTolerance(pageWidth))
			{
				if (horizontalAlignment == HorizontalAlignment.Center || horizontalAlignment == HorizontalAlignment.Right)
					Width *= .75;
			}

			// Scales both sides by the same factor per axis. Example: with pageWidth 800, width
			// 1200 and height 600, the factor is 2/3, giving 800 × 400. The height check then runs
			// on the result.
			if (maintainAspect)
			{
				if (Width > pageWidth)
				{
					var aspect = pageWidth / Width;
					Width = pageWidth;
					Height = Height * aspect;
				}

				if (Height > pageHeight)
				{
					var aspect = pageHeight / Height;
					Height = pageHeight;
					Width = Width * aspect;
				}
			}

	        // Centring uses the whole page width, not the width inside the margins. For example,
	        // working-space left 20, PageWidth 850 and Width 300 give Left = 20 + 425 − 150 = 295.
	        switch (horizontalAlignment)
	        {
		        case HorizontalAlignment.Center:
			        Left = drvm.WorkingSpace.Left + drvm.PageWidth / 2 - Width / 2;
			        break;
		        case HorizontalAlignment.Left:
			        Left = drvm.WorkingSpace.Left + thickness.Left;
			        break;
		        case HorizontalAlignment.Right:
			        Left = drvm.WorkingSpace.Left + drvm.PageWidth - thickness.Right - Width;
			        break;
	        }

	        // Same placement rules vertically, offset by the working-space top.
	        switch (verticalAlignment)
	        {
		        case VerticalAlignment.Center:
			        Top = drvm.WorkingSpace.Top + drvm.PageHeight / 2 - Height / 2;
			        break;
		        case VerticalAlignment.Top:
			        Top = drvm.WorkingSpace.Top + thickness.Top;
			        break;
		        case VerticalAlignment.Bottom:
			        Top = drvm.WorkingSpace.Top + drvm.PageHeight - thickness.Bottom - Height;
			        break;
	        }
        }

		/// <summary>
		/// Deletes the toy's holder, Toy.WhoHoldsMe, rather than the item toy itself.
		/// </summary>
		public AsyncDelegateCommand OnDelete =>
			new AsyncDelegateCommand(async _ =>
			{
				var command =
					new DeleteCommand(Facade, Toy.WhoHoldsMe, DeletionMode.Default);
				await command.Run();
			});

        #region Copy/Paste

        /// <summary>
        /// Shift in internal units applied to pasted items, so a copy of an item at Top 50 lands at
        /// Top 60.
        /// </summary>
        private const double CopyOffset = 10;

        /// <summary>
        /// The new view model is built on the current toy, with this object as the source; the
        /// container pairs it with a new, empty DrawingItemBase.
        /// </summary>
        public virtual DrawingItemCopyContainer MakeCopy()
        {
            return new DrawingItemCopyContainer
            {
                ViewModel = new DrawingItemBaseToyViewModel(Toy, Facade, this),
                Toy = new DrawingItemBase()
            };
        }

        /// <summary>
        /// Copies geometry and stacking order through the setters, so each change raises
        /// notifications. The copy is shifted by CopyOffset, unselected and marked as already
        /// wrapped.
        /// </summary>
        public virtual void Set(DrawingItemBaseToyViewModel source)
        {
            Top = source.Top + CopyOffset;
            Left = source.Left + CopyOffset;
            Width = source.Width;
            Height = source.Height;
            ZIndex = source.ZIndex;
            Angle = source.Angle;
            ScaleX = source.ScaleX;
            ScaleY = source.ScaleY;
            IsSelected = false;
            FirstWrap = false;
        }

        #endregion Copy/Paste
    }

    /// <summary>
    /// Holds the two halves of a pasted item: the prepared view model and the toy to insert.
    /// </summary>
    public class DrawingItemCopyContainer
    {
        public DrawingItemBaseToyViewModel ViewModel { get; set; }
        public DrawingItemBase Toy { get; set; }
    }
}
