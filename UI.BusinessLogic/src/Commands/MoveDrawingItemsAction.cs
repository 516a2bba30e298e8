/*
 * Offers a menu action that moves drawing items one step forward or back in the stacking order by
 * running a MoveDrawingItemsCommand. Only Forward is labelled bring forward; any other direction
 * is labelled send back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using GARSALIA.Data.Metrology;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class MoveDrawingItemsAction : UserAction
    {
        readonly DrawingToy _drawingToy;
        readonly List<DrawingItemBase> _items;
        readonly MoveDirection _moveDirection;

        public MoveDrawingItemsAction(IFacade facade, DrawingToy drawingToy,
                                        List<DrawingItemBase> items, MoveDirection moveDirection) : base(facade)
        {
            _drawingToy = drawingToy;
            _items = items;
            _moveDirection = moveDirection;
        }

        protected override async Task OnExecute()
        {
            var cmd = new MoveDrawingItemsCommand(Facade, _drawingToy,
                                                               _items, _moveDirection);
            await cmd.Run();
        }

        public override string MenuTitle
        {
            get
            {
                if (_moveDirection == MoveDirection.Forward)
                    return Strings.Bring_forward;

                return Strings.Send_back;
            }
        }

        /// <summary>
        /// Forward ranks above back, and both rank above the 20 and 10 used by
        /// MoveDrawingItemToLayerAction.
        /// </summary>
        public override int Priority
        {
            get
            {
                if (_moveDirection == MoveDirection.Forward)
                    return 40;

                return 30;
            }
        }
    }
}
