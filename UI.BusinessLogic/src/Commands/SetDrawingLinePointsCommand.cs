/*
 * Undoable move of a line annotation's two endpoints. Do writes the new X1, Y1, X2 and Y2 onto the
 * line view model and Undo writes the old ones, each followed by a bounding-box update, a change
 * notice on the annotation and a dirt sweep. Nothing happens unless the annotation's view model
 * holds a line annotation view model.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetDrawingLinePointsCommand : CommandBase
    {
        private double _newX1, _oldX1;
        private double _newY1, _oldY1;

        private double _newX2, _oldX2;
        private double _newY2, _oldY2;
        private readonly DrawingAnnotation _drawingItem;

        public SetDrawingLinePointsCommand(IFacade facade, DrawingAnnotation item,
            double newX1, double newY1, 
            double newX2, double newY2,
            double oldX1, double oldY1, 
            double oldX2, double oldY2) 
            : base(facade)
        {
            _newX1 = newX1;
            _newX2 = newX2;

            _newY1 = newY1;
            _newY2 = newY2;


            _oldX1 = oldX1;
            _oldX2 = oldX2;

            _oldY1 = oldY1;
            _oldY2 = oldY2;

            _drawingItem = item;
        }

        public override async Task Do()
        {
            // Both pattern checks must pass; a non-line annotation or a missing view model leaves
            // the call without effect.
            if (Facade.ViewModelForToy(_drawingItem) is DrawingAnnotationToyViewModel a 
                && a.AnnotationVm is LineAnnotationViewModel line)
            {
                line.X1 = _newX1;
                line.Y1 = _newY1;
                line.X2 = _newX2;
                line.Y2 = _newY2;
                // Called only after all four coordinates are set, so the box is computed from both
                // new endpoints.
                line.TriggerBoundingBox();
                _drawingItem.OnThingChanged();
                RequestDirtSweep();
            }
        }

        public override async Task Undo()
        {
            if (Facade.ViewModelForToy(_drawingItem) is DrawingAnnotationToyViewModel a
                && a.AnnotationVm is LineAnnotationViewModel line)
            {
                line.X1 = _oldX1;
                line.Y1 = _oldY1;
                line.X2 = _oldX2;
                line.Y2 = _oldY2;

                line.TriggerBoundingBox();
                _drawingItem.OnThingChanged();
                RequestDirtSweep();
            }
        }

        /// <summary>
        /// Shares its text with the position-and-size command.
        /// </summary>
        public override string Description
        {
            get
            {
                return Strings.Drawing_Item_Position;

            }
            set
            {

            }
        }
    }
}
