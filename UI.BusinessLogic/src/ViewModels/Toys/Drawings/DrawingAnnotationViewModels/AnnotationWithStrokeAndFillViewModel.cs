/*
 * Adds a fill colour to the stroke annotation view model; the colour is serialized under its own
 * key and copied by Set. FillColorBindable builds, once, the colour editor bound to _fillColor. An
 * ordinary change returns an undoable SetViewModelPropertyCommand. A drag writes previews straight
 * to the field and becomes a single command when it completes.
 */
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.DisplayProperties;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels
{
   /// <summary>
   /// Contains the base class for annotations that can have a stroke (border/line) and fill (background) color.
   /// </summary>
	[System.Serializable]
   public class AnnotationWithStrokeAndFillViewModel : AnnotationWithStrokeViewModel
   {
      #region Restore

      protected AnnotationWithStrokeAndFillViewModel(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
         // Read after the base constructor has run; the key matches the one written in
         // GetObjectData.
         info.GetValue("FillColor", out _fillColor);
      }

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("FillColor", _fillColor);
			base.GetObjectData(info, context);
		}

		#endregion

      #region Ctor

		public AnnotationWithStrokeAndFillViewModel(IFacade facade, DrawingAnnotation annotationToy)
         : base(facade, annotationToy)
      {
         _facade = facade; // used to create editor model
         // Defaults to transparent, whose zero alpha triggers the opaque promotion in
         // OnUserChanged.
         _fillColor = Color.Transparent;
      }
      #endregion

      #region Member Properties

      private Color _fillColor;
      
      public Color FillColor
      {
         get { return _fillColor; }
         set { _fillColor = value; }
      }

		private ColorBindable _fillColorBindable;

		[Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "ToyColorTemplate")]
		public ColorBindable FillColorBindable
		{
			get
			{
				if (_fillColorBindable == null)
				{
					// Captured locals shared by the drag and change callbacks below; they live as
					// long as this single cached bindable.
					var originalColorOnDragStart = _fillColor;
					var inDrag = false;

					ColorValue fillColorValue = null;
					fillColorValue = new ColorValue(true, () => Strings.Fill, DisplayPropertyTooltip.None)
					{
						DataSource = () => _fillColor,
						DragStarted = () =>
						{
							originalColorOnDragStart = _fillColor;
							inDrag = true;
						},
						DragCompleted = () =>
						{
							// restore original color so that dragging previews don't create undoable commands
							_fillColor = originalColorOnDragStart;
							// The command targets the _fillColor field of the AnnotationVm reached
							// through the annotation's toy view model, and carries the final
							// colour from the editor.
							var setCommand = new SetViewModelPropertyCommand(_facade, this.GetPropOrField("_fillColor"), _annotationToy,
								toyVm => ((DrawingAnnotationToyViewModel) toyVm).AnnotationVm, fillColorValue.BuildingValue);
							inDrag = false;
							return setCommand;
						},
						OnUserChanged = () =>
						{
							if (!inDrag)
							{
								var newValue = fillColorValue.BuildingValue;
								if (newValue.R != FillColor.R || newValue.G != FillColor.G || newValue.B != FillColor.B)
								{
									// when the color alpha is zero, the fill will not print
									// (generally the user can't select zero alpha from the UI)
									if (_fillColor.A == 0)
									{
										// Example: with the default transparent fill, picking red
										// (R 255, G 0, B 0) yields opaque red with alpha 255 and
										// keeps the editor's RGB.
										newValue = Color.FromArgb(255, newValue);
									}
								}

								return new SetViewModelPropertyCommand(_facade, this.GetPropOrField("_fillColor"), _annotationToy,
									 toyVm => ((DrawingAnnotationToyViewModel)toyVm).AnnotationVm, newValue);
							}
							else
							{
								// Drag previews change the field directly and return no command,
								// so nothing reaches the undo history until DragCompleted.
								_fillColor = fillColorValue.BuildingValue;
								_facade.Building.OnToyCosmeticChange(_annotationToy); // notify the indirect viewmodel of the new fill
								return null;
							}
						}
					};

					// A hidden companion value that always reads false; ColorBindable takes it
					// alongside the fill colour.
					var whetherColoredValue = new BoolValue(() => "", DisplayPropertyTooltip.None)
					{
						DataSource = () => false,
						VisibilityCheck = () => false
					};

					_fillColorBindable = new ColorBindable(fillColorValue, whetherColoredValue);
				}

				return _fillColorBindable;
			}
		}



      public override void Set(AnnotationBaseViewModel source)
      {
         if (source is AnnotationWithStrokeAndFillViewModel vm)
         {
            // Only a source of this same kind supplies a fill; any source is still passed on to
            // the base Set.
            FillColor = vm.FillColor;
         }
         base.Set(source);
      }
      #endregion
   }
}
