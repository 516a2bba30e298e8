  /*
   * Holds the stroke colour and stroke thickness of a drawing annotation, saves and restores both
   * through serialization, and exposes them to the property panel as lazily built editor values.
   * Edits from those editors are turned into SetViewModelPropertyCommand objects aimed at the
   * AnnotationVm of the toy's view model, not written straight into the fields. The one exception
   * is a colour drag, which previews each intermediate colour directly and produces a single
   * command when the drag ends. Set copies the stroke colour from another annotation of this kind
   * before delegating to the base class.
   */
  using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
    using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;
    using Color = System.Drawing.Color;

    namespace UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels
{
    [Serializable]
    public class AnnotationWithStrokeViewModel : AnnotationBaseViewModel
    {
        private Color _strokeColor;
        private ColorBindable _strokeBindable;
        private double _strokeSize;
        private UnitlessValue _strokeSizeValue;

        /// <summary>
        /// Restores the colour and size saved by GetObjectData. When the stream has no "StrokeSize"
        /// entry, the size falls back to 2, the same default the facade constructor uses.
        /// </summary>
        protected AnnotationWithStrokeViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            info.GetValue("StrokeColor", out _strokeColor);
            if (!info.GetValue("StrokeSize", out _strokeSize))
                _strokeSize = 2;
        }

        /// <summary>
        /// Writes this class's two values first and then lets the base class add its own entries,
        /// under keys the serialization constructor reads back.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("StrokeColor", _strokeColor);
            info.AddValue("StrokeSize", _strokeSize);
            base.GetObjectData(info, context);
        }

        public AnnotationWithStrokeViewModel(IFacade facade, DrawingAnnotation annotationToy) 
            : base(facade, annotationToy)
        {
            _strokeColor = System.Drawing.Color.Black;
            _strokeSize = 2;
        }

        public Color StrokeColor { get { return _strokeColor; } set { _strokeColor = value; } }
        /// <summary>
        /// Builds the colour editor on first access and caches it in _strokeBindable. The captured
        /// locals originalColorOnDragStart and inDrag therefore live as long as that one editor and
        /// are shared by its three callbacks.
        /// </summary>
        [Property(PreferedTemplate = "ToyColorTemplate")]
        public ColorBindable StrokeColorBindable
        {
            get
            {
                if (_strokeBindable == null)
                {
                    Color originalColorOnDragStart = _strokeColor;
                    bool inDrag = false;

                    var strokeValue = new ColorValue(true, () => Strings.Stroke, DisplayPropertyTooltip.None);
                    strokeValue.DataSource = () => _strokeColor;
                    // Remembers the colour from before the drag so that it can be put back when
                    // the drag completes.
                    strokeValue.DragStarted = () =>
                    {
                        originalColorOnDragStart = _strokeColor;
                        inDrag = true;
                    };

                    // Puts the pre-drag colour back into the field and only then builds the
                    // command carrying the final BuildingValue. This way the field holds the
                    // colour from before the drag, not the last previewed one, when the command is
                    // built and run.
                    strokeValue.DragCompleted = () =>
                    {
                        _strokeColor = originalColorOnDragStart;
                        var c = new SetViewModelPropertyCommand(_facade, this.GetPropOrField("_strokeColor"), _annotationToy, toyVm => ((DrawingAnnotationToyViewModel) toyVm).AnnotationVm, strokeValue.BuildingValue);
                        inDrag = false;
                        return c;
                    };

                    // Outside a drag, each change becomes a command. During a drag, the field is
                    // overwritten for live preview and the building is told about a cosmetic
                    // change, and null is returned so that no command is made per step.
                    strokeValue.OnUserChanged = () =>
                    {
                        if (!inDrag)
                            return new SetViewModelPropertyCommand(_facade, this.GetPropOrField("_strokeColor"), _annotationToy, toyVm => ((DrawingAnnotationToyViewModel) toyVm).AnnotationVm, strokeValue.BuildingValue);
                        else
                        {
                            _strokeColor = strokeValue.BuildingValue;
                            _facade.Building.OnToyCosmeticChange(_annotationToy);
                        }
                        return null;
                    };

                    // Companion on/off value that always reads false and is never visible, so only
                    // the colour part of the ColorBindable is shown.
                    var strokeOn = new BoolValue(() => "", DisplayPropertyTooltip.None) {DataSource = () => false, VisibilityCheck = () => false};

                    _strokeBindable = new ColorBindable(strokeValue, strokeOn);
                }
                return _strokeBindable;
            }
        }



        public double StrokeSize
        {
            get => _strokeSize;
            // Assigning the current value again does nothing and raises no change notification.
            set
            {
                if(value == _strokeSize)
                    return;

                _strokeSize = value;
                RaisePropertyChanged(nameof(StrokeSize));
            }
        }

        /// <summary>
        /// Lazily built thickness editor, limited to 0 to 1000. Changes go through a command that
        /// sets the StrokeSize property on the toy's AnnotationVm and is labelled with the
        /// localized "Set {0}" text filled with the thickness label.
        /// </summary>
        [Property(PreferedTemplate = "TextEntryLabelLeft")]
        public UnitlessValue StrokeSizeValue =>
            _strokeSizeValue ?? (_strokeSizeValue =
                new UnitlessValue(() => _facade, () => Strings.Stroke_Thickness, DisplayPropertyTooltip.None)
                {
                    DataSource = () => StrokeSize,
                    MinValue = 0,
                    MaxValue = 1000,
                    CommandWhenChanged = value => new SetViewModelPropertyCommand(_facade, this.GetPropOrField(nameof(StrokeSize)), IEnumerableExtensions.YieldList<Toy>(_annotationToy), model => ((DrawingAnnotationToyViewModel) model).AnnotationVm, value,
                        () => string.Format(Strings.Set__0_, Strings.Stroke_Thickness))
                });

        /// <summary>
        /// Only the stroke colour is copied here, and only when the source is also a stroke
        /// annotation; any other source just passes through to base.Set.
        /// </summary>
        public override void Set(AnnotationBaseViewModel source)
        {

            var strokeBase = source as AnnotationWithStrokeViewModel;

            if (strokeBase != null)
            {
                StrokeColor = strokeBase.StrokeColor;
            }

            base.Set(source);
        }
    }
}
