/*
 * Offers a menu action that moves drawing items to the front or back of the stacking order by
 * running a MoveDrawingItemToLayerCommand with the given target position. A target of -1 sends the
 * items to the back; any other value is labelled bring to front.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using GARSALIA.Data.Metrology;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.BusinessLogic.Facade;

using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class MoveDrawingItemToLayerAction : UserAction
    {
        readonly DrawingToy _drawingToy;
        readonly List<DrawingItemBase> _items;
        readonly int _newIndex;

        public MoveDrawingItemToLayerAction(IFacade facade, DrawingToy drawingToy, List<DrawingItemBase> items, int newIndex) : base(facade)
        {
            _drawingToy = drawingToy;
            _items = items;
            _newIndex = newIndex;
        }

        protected override async Task OnExecute()
        {
            var cmd = new MoveDrawingItemToLayerCommand(_drawingToy, _items, _newIndex, Facade);
            await cmd.Run();
        }

        public override string MenuTitle
        {
            get
            {
                // If end of the list
                if (_newIndex != -1)
                    return Strings.Bring_to_Front;

                return Strings.Send_to_back;
            }
        }

        /// <summary>
        /// Both values sit below the 30 and 40 used by MoveDrawingItemsAction, with the front
        /// action ranked above the back one.
        /// </summary>
        public override int Priority
        {
            get
            {
                // If end of the list
                if(_newIndex != -1)
                    return 20;

                return 10;
            }
        }
    }
}
