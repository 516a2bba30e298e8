/*
 * Undoable move, resize and rotate of a drawing item. The constructor takes both the new and the
 * old top, left, width, height and angle; Do writes the new five values onto the item's view model
 * and Undo writes the old five. If the item's view model is missing or is not a drawing-item view
 * model, either call does nothing.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetDrawingItemPositionAndSizeCommand : CommandBase
    {
        private double _newTop, _oldTop;
        private double _newLeft, _oldLeft;
        private double _newWidth, _oldWidth;
        private double _newHeight, _oldHeight;
        private double _newAngle, _oldAngle;
        private readonly DrawingItemBase _drawingItem;

        public SetDrawingItemPositionAndSizeCommand(IFacade facade, DrawingItemBase item, 
            double newTop, double newLeft, double newWidth, double newHeight, double newAngle,
            double oldTop, double oldLeft, double oldWidth, double oldHeight, double oldAngle) 
            : base(facade)
        {
            _newTop = newTop;
            _newLeft = newLeft;
            _newWidth = newWidth;
            _newHeight = newHeight;
            _newAngle = newAngle;

            _oldTop = oldTop;
            _oldLeft = oldLeft;
            _oldWidth = oldWidth;
            _oldHeight = oldHeight;
            _oldAngle = oldAngle;

            _drawingItem = item;
        }

        public override async Task Do()
        {
            // The view model is looked up on each call rather than kept, so Do and Undo act on
            // whichever view model currently wraps the item.
            if (Facade.ViewModelForToy(_drawingItem) is DrawingItemBaseToyViewModel di)
            {
                di.Top = _newTop;
                di.Left = _newLeft;
                di.Width = _newWidth;
                di.Height = _newHeight;
                di.Angle = _newAngle;
                // Once all five values are set, the item is told it changed and a dirt sweep is
                // requested; Undo repeats the same steps.
                _drawingItem.OnThingChanged();
                RequestDirtSweep();
            }
        }

        public override async Task Undo()
        {
            if (Facade.ViewModelForToy(_drawingItem) is DrawingItemBaseToyViewModel di)
            {
                di.Top = _oldTop;
                di.Left = _oldLeft;
                di.Width = _oldWidth;
                di.Height = _oldHeight;
                di.Angle = _oldAngle;
                _drawingItem.OnThingChanged();
                RequestDirtSweep();
            }
        }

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
