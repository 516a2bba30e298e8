/*
 * Wraps a drawing annotation toy in a view model that picks a concrete annotation child view model
 * from the annotation type, then forwards edit mode, disposal, context restoration and restore
 * calls to that child. Both public constructors set the type first (directly or through Set) and
 * then call ConstructorInit, so the child built there matches the type held at that moment.
 * Serialization writes the child and the type under "Annotation" and "AnnotationType", and the
 * deserialization constructor reads them back from those keys. MakeCopy pairs a copy view model
 * with a fresh toy carrying only the type and name.
 */
using System;
using System.Runtime.Serialization;

using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using UI.Localization;
using UI.BusinessLogic.Mapping;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
    [Serializable]
    public class DrawingAnnotationToyViewModel : DrawingItemBaseToyViewModel
    {
        #region Backing fields

        /// <summary>
        /// Chooses which child class ConstructorInit creates; changing it later through the
        /// property setter does not rebuild the child.
        /// </summary>
        private AnnotationType                _annotationType;
        /// <summary>
        /// The members below reach this child through null-conditional calls or a null check, so a
        /// missing child leaves them with nothing to forward.
        /// </summary>
        private AnnotationBaseViewModel       _annotationVm;

        #endregion Backing fields

        #region Constructors

        protected DrawingAnnotationToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the same keys that GetObjectData writes; renaming a key on one side breaks
            // round-tripping.
            info.GetValue("Annotation", out _annotationVm);
            info.GetValue("AnnotationType", out _annotationType);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Own values go in before the base data, under keys that must match the
            // deserialization constructor.
            info.AddValue("Annotation", _annotationVm);
            info.AddValue("AnnotationType", _annotationType);
            base.GetObjectData(info, context);
        }

        public override string IconResource => "DrawingIcon";

        public DrawingAnnotationToyViewModel(DrawingAnnotation toy, IFacade facade)
            : base(toy, facade)
        {
            // The toy stores the type as an int; a value with no named case falls to the default
            // branch in ConstructorInit.
            _annotationType = (AnnotationType)toy.AnnotationType;

            // Must follow the type assignment, because the switch inside reads _annotationType.
            ConstructorInit();

            // Text annotations get a default 50 by 25 size after the child exists; image sizing
            // happens inside ConstructorInit instead.
            if(_annotationType == AnnotationType.Text)
            {
                Width = 50;
                Height = 25;
            }
        }

        public DrawingAnnotationToyViewModel(DrawingAnnotation toy, IFacade facade, DrawingAnnotationToyViewModel source)
            : base(toy, facade)
        {
            // Set copies the source's type and base state first, so ConstructorInit builds a child
            // of the same kind; only then can the child copy state from the source's child.
            Set(source);

            ConstructorInit();

            _annotationVm.Set(source.AnnotationVm);
        }

        #endregion Constructors

        #region Properties

        private void ConstructorInit()
        {
            // Example: Ellipse yields an EllipseAnnotationViewModel, and any unlisted value yields
            // the plain AnnotationBaseViewModel. Every child receives Toy cast as
            // DrawingAnnotation, which is null when the toy is another type.
            switch(_annotationType)
            {
                case AnnotationType.Text:
                    _annotationVm = new TextBoxAnnotationViewModel(Facade, (Toy as DrawingAnnotation));
                    break;
                case AnnotationType.Ellipse:
                    _annotationVm = new EllipseAnnotationViewModel(Facade, (Toy as DrawingAnnotation));
                    break;
                case AnnotationType.Rectangle:
                    _annotationVm = new RectangleAnnotationViewModel(Facade, (Toy as DrawingAnnotation));
                    break;
                case AnnotationType.Line:
                    _annotationVm = new LineAnnotationViewModel(Facade, (Toy as DrawingAnnotation));
                    break;
                case AnnotationType.Image:
                    _annotationVm = new ImageAnnotationViewModel(Facade, (Toy as DrawingAnnotation));
                    // Of all the cases, only image annotations recalculate position and size here,
                    // centred both horizontally and vertically.
                    CalculatePositionAndSize(HorizontalAlignment.Center, VerticalAlignment.Center, false);
                    break;
                default:
                    _annotationVm = new AnnotationBaseViewModel(Facade, (Toy as DrawingAnnotation));
                    break;
            }
        }

        /// <summary>
        /// Overrides with an empty body, so calling it changes neither position nor size for
        /// annotations.
        /// </summary>
        public override void InitializePositionAndSize()
        {

        }

        public AnnotationType AnnotationType
        {
            get { return _annotationType; }
            // Raises no change notification and leaves the existing child in place.
            set { _annotationType = value; }
        }

        [Drillable(Mapping.Group.None)]
        public AnnotationBaseViewModel AnnotationVm
        {
            get { return _annotationVm; }
            set
            {
                _annotationVm = value;
                RaisePropertyChanged(nameof(AnnotationVm));
            }
        }

        /// <summary>
        /// Edit rights come from the child; with no child nothing is editable.
        /// </summary>
        public override bool CanEdit => _annotationVm?.CanEdit ?? false;

        #region Boilerplate

        public override void OnEditModeChanged()
        {
            if(_annotationVm != null)
            {
                // Pushes the current edit mode into the child before the base handler runs.
                _annotationVm.InEditMode = InEditMode;
            }
            base.OnEditModeChanged();
        }

        protected override void OnDispose()
        {
            // The child is disposed along with this view model, before base cleanup.
            _annotationVm?.Dispose();
            base.OnDispose();
        }

        public override void Set(DrawingItemBaseToyViewModel source)
        {
            if(source is DrawingAnnotationToyViewModel annotation)
            {
                // Only annotation sources carry a type; other drawing items leave it unchanged,
                // while the base copy runs in both cases.
                AnnotationType = annotation.AnnotationType;
            }

            base.Set(source);
        }

        public override DrawingItemCopyContainer MakeCopy()
        {
            DrawingItemCopyContainer copy =
                new DrawingItemCopyContainer
                {
                    ViewModel = new DrawingAnnotationToyViewModel(Toy as DrawingAnnotation, Facade, this)
                };

            DrawingAnnotation baseToy =
                new DrawingAnnotation
                {
                    AnnotationType = (int)AnnotationType,
                    Name = Toy.Name
                };

            copy.Toy = baseToy;

            return copy;
        }

        public override void RestoreContext(Toy toy, IFacade facade)
        {
            // The base restores its context first, then the child receives the same toy cast as
            // DrawingAnnotation.
            base.RestoreContext(toy, facade);

            _annotationVm?.RestoreContext(toy as DrawingAnnotation, facade);
        }

        public override void Restore()
        {
            // Base state is restored before the child's.
            base.Restore();

            _annotationVm?.Restore();
        }

        #endregion Boilerplate

        #endregion Properties
    }
}
