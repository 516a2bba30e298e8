  /*
   * Ellipse annotation that adds no state of its own: serialization and construction pass straight
   * through to the stroke-and-fill base class, which holds all its data.
   */
  using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels
{
    [Serializable]
    public class EllipseAnnotationViewModel : AnnotationWithStrokeAndFillViewModel
    {
        protected EllipseAnnotationViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Creates the view model for a new ellipse annotation toy, with all defaults set by the
        /// base class.
        /// </summary>
        public EllipseAnnotationViewModel(IFacade facade, DrawingAnnotation annotationToy) 
            : base(facade, annotationToy)
        {
        }
    }
}
