/*
 * Builds one DrawingAnnotation of the chosen AnnotationType and adds it to DrawingToy through
 * Facade.Building. It records the resulting cubby with AddToUndo and then calls RequestDirtSweep.
 */
using GARSALIA.Data.Metrology;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddDrawingAnnotationCommand : CommandWithCubbyResultsBase
    {
        public AnnotationType AnnotationType { get; set; }
        public DrawingToy DrawingToy { get; set; }
        public override string Description
        {
            get => Strings.Add_Drawing_Annotation;
            // The setter is empty, so assigning Description has no effect and the getter keeps
            // returning the localized string.
            set { }
        }

        public AddDrawingAnnotationCommand(IFacade facade, DrawingToy drawingToy, AnnotationType type) : base(facade)
        {
            AnnotationType = type;
            DrawingToy = drawingToy;
        }

        public override async Task Do()
        {
            // Add the annotation item to our drawing and undo...
            var annotation = new DrawingAnnotation
            {
                AnnotationType = (int)AnnotationType
            };

            // The new item's name comes from the localization key of AnnotationType, passed
            // through Translate; the enum itself is stored on the annotation as its int value.
            var newCubby = Facade.Building.AddDrawingItemToDrawing(DrawingToy, EnumHelper.GetLocalizationKey(AnnotationType).Translate(), annotation);

            AddToUndo(newCubby);

            RequestDirtSweep();
        }
    }
}
