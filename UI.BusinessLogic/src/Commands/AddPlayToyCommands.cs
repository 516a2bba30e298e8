/*
 * Commands that add play toys or change their data. AddPlayToyCommand creates a fresh T and has
 * the building add it to the play list under the given name at the given index, handing the
 * resulting cubby to AddToUndo. AddPlayToyWithDataCommand runs that add and then gives the new toy
 * its data item. UpdatePlayToyDataCommand swaps a play toy's data, optionally renames the toy to
 * match through a nested rename, and restores both on Undo.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddPlayToyCommand<T> : CommandWithToyResult<T> where T : PlayToy, new()
    {
        private readonly PlayList _playList;
        private readonly string _newName;
        /// <summary>
        /// Passed straight through to AddToy as the insert position.
        /// </summary>
        private readonly int _index;

        public AddPlayToyCommand(IFacade facade, string newName, PlayList playList, string undoDescription, int index = -1) 
            : base(facade)
        {
            _playList = playList;
            _newName = newName;
            _index = index;
        }

        public override string Description
        {
            get => string.Format(Strings.Add_0_Action, _newName);
            set { }
        }

        public override async Task Do()
        {
            //A PlayToy without data at all exists to mark a specific spot in the play list
            //so that the Play Tool can go there.  (e.g., PlayReadData, etc)
            var toy = new T();
            var cubby = Facade.Building.AddToy(_playList, _newName, toy, _index);
            AddToUndo(cubby);

            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Adds the play toy and gives it its data item.
    /// </summary>
    public class AddPlayToyWithDataCommand <T, TData>: AddPlayToyCommand<
        T> where T : PlayToyWithData<TData>, new() where TData : MetrologyBuildingToy
    {
        private readonly TData _data;

        public AddPlayToyWithDataCommand(IFacade facade, string newName, PlayList playList, TData data, string undoDescription, int index = -1) 
            : base(facade, newName, playList, undoDescription, index)
        {
            _data = data;
        }

        public override async Task Do()
        {
            await base.Do();
            // Relies on the toy that base.Do produced, so the data can only be set after the add
            // has finished.
            NewToy.SetData(_data);
        }
    }

    public class UpdatePlayToyDataCommand<T, TData> : CommandBase where T :PlayToyWithData<TData> where TData : MetrologyBuildingToy
    {
        private readonly T _playToy;
        private readonly TData _newData;
        private readonly TData _oldData;
        private readonly bool _updateNameToMatchTarget;
        private RenameToyCommand _renameCmd;

        public UpdatePlayToyDataCommand(IFacade facade, T playToy, TData newData, bool updateNameToMatchTarget=false) : base(facade)
        {
            _playToy = playToy;
            _newData = newData;
            // Captured at construction, so Undo restores the data as it was when the command was
            // built, not when Do ran.
            _oldData = _playToy.GetData();
            _updateNameToMatchTarget = updateNameToMatchTarget;
        }

        public override async Task Do()
        {
            // Unchanged data makes Do report false through LastResult and skip the cosmetic
            // notification and the sweep.
            if (_newData == _oldData)
            {
                LastResult = false;
                return;
            }

            _playToy.SetData(_newData);

            //We should update the name to match the target.
            if (_updateNameToMatchTarget && 
                Facade.ViewModelForToy(_playToy).NameChangedByUser == false &&
                _newData != null)
            {
                _renameCmd = new RenameToyCommand(Facade, _playToy, _newData.Name, false, false);
                await DoNestedCommand(_renameCmd);
            }
            Facade.Building.OnToyCosmeticChange(_playToy);

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            _playToy.SetData(_oldData);
            // Non-null only when Do actually performed the rename.
            if (_renameCmd != null)
                await _renameCmd.Undo();
            Facade.Building.OnToyCosmeticChange(_playToy);

            RequestDirtSweep();
        }

        public override string Description
        {
            get => Strings.Update_Action;
            set { }
        }
    }
}
