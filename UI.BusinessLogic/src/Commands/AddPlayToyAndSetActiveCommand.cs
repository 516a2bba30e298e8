/*
 * Runs an add-play-toy command, then makes the toy it produced the active play toy, so both act as
 * one undoable step. Undo reverses the two steps in the opposite order from Do and Redo.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class AddPlayToyAndSetActiveCommand : UI.BusinessLogic.Base.CommandBase
    {
        private readonly ICommandWithToyResult _addPlayToyCmd;
        /// <summary>
        /// Built only inside Do from the added toy, so Undo and Redo depend on Do having run first.
        /// </summary>
        private SetActivePlayToyCommand _setActive;

        public AddPlayToyAndSetActiveCommand(IFacade facade, ICommandWithToyResult addPlayToyCmd) : base(facade)
        {
            _addPlayToyCmd = addPlayToyCmd;
        }

        public override async Task Do()
        {
            await _addPlayToyCmd.Do();
            _setActive = new SetActivePlayToyCommand(Facade, _addPlayToyCmd.GetToy() as PlayToy, true);
            await _setActive.Do();
        }

        public override async Task Undo()
        {
            await _setActive.Undo();
            await _addPlayToyCmd.Undo();
        }

        public override async Task Redo()
        {
            await _addPlayToyCmd.Redo();
            await _setActive.Redo();
        }

        public override string Description { get; set; }
    }
}
