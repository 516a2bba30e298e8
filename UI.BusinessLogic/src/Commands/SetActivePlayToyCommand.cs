/*
 * Makes a play toy the active one and, optionally, runs its master play command, as one undoable
 * command. Do first lets the previous toy's view model run its leaving command. When starting with
 * no toy, it clears the measurement target; it then switches the active toy and runs the new view
 * model's master play. A cancelled or failed leaving or master-play step aborts with LastResult
 * false, and a failed master play also rolls back the earlier steps. Undo and Redo work from the
 * nested commands stored in the fields.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;


using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetActivePlayToyCommand : CommandBase
    {
        private readonly PlayToy _newPlayToy;
        private readonly bool _runCmd;

        /// <summary>
        /// Nested commands created during Do; each stays null when its step is skipped, which is
        /// how Undo and Redo know what to reverse or replay.
        /// </summary>
        private ICommandBase _leavingOldCmd = null;
        private ICommandBase _setTgtCmd = null;
        private ICommandBase _masterPlayNewCmd = null;
        private ICommandBase _leavingNewCmd = null;
        private PlayToy _previousPlayToy;
        /// <summary>
        /// When set, Do returns at once without changing anything.
        /// </summary>
        public bool AlreadyDone { get; set; } = false;

        public override int? ProgressIndicatorDelay => null;

        public override bool IsCancelable => true;

        public SetActivePlayToyCommand(IFacade facade, PlayToy newPlayToy, bool runCmd = true) : base(facade)
        {
            _newPlayToy = newPlayToy;
            _runCmd = runCmd;
        }

        public override async Task Do()
        {
            if (AlreadyDone)
                return;

            IPlayToysManager playToysMgr = Facade.PlayToysManager;

            _previousPlayToy = playToysMgr.ActivePlayToy;

            //Let the previous play toy view model know we are leaving it 

            _leavingOldCmd = (Facade.ViewModelForToy(_previousPlayToy) as IPlayToyViewModel)?.OnLeaving?.Invoke();

            if (_leavingOldCmd != null)
            {
                await DoNestedCommand(_leavingOldCmd);
            }

            if (_leavingOldCmd != null)
            {
                // Aborting here happens before the active toy changes, so nothing needs rolling
                // back.
                if (_leavingOldCmd.CancelToken?.IsCancellationRequested == true || !_leavingOldCmd.LastResult)
                {
                    LastResult = false;

                    return;
                }
            }


            //Make sure to clear the measurement target when returning to the Nominal

            if (_runCmd && _newPlayToy == null)
            {
                //Clear the measurment target when we are (re)starting fresh with nominal
                _setTgtCmd = new SetMeasurementTargetCommand(Facade, Facade.InstManager.PrimaryHudModel?.Toy, null);

                await DoNestedCommand(_setTgtCmd);
            }

            playToysMgr.SetActivePlayToy(_newPlayToy);

            var newPlayToyModel = (IPlayToyViewModel)Facade.WaitForToyToBeWrapped(_newPlayToy);

            // With _runCmd false, the toy is only made active; its master play is not run.
            if (_runCmd && newPlayToyModel != null)
            {
                _masterPlayNewCmd = newPlayToyModel.MasterPlay();

                if (_masterPlayNewCmd != null)
                {
                    // CurrentlyPlayingToy marks the toy only while the master play runs and is
                    // cleared once that nested command returns.
                    playToysMgr.CurrentlyPlayingToy = _newPlayToy;

                    await DoNestedCommand(_masterPlayNewCmd);

                    playToysMgr.CurrentlyPlayingToy = null;

                    //If cmd was cancelled or failed, we undo everything.
                    if (_masterPlayNewCmd.CancelToken?.IsCancellationRequested == true || !_masterPlayNewCmd.LastResult)
                    {
                        //Restore play toy
                        playToysMgr.SetActivePlayToy(_previousPlayToy);
                        // Rollback undoes the earlier steps in reverse of the order Do ran them;
                        // the dirt sweep at the end is skipped on this path.
                        if (_setTgtCmd != null)
                        {
                            await _setTgtCmd.Undo();
                        }

                        if (_leavingOldCmd != null)
                        {
                            await _leavingOldCmd.Undo();
                        }

                        LastResult = false;

                        return;
                    }
                }
            }



            RequestDirtSweep();
        }

        public override async Task Undo()
        { 
            //Let the last play toy view model know we are leaving it 
            _leavingNewCmd = (Facade.ViewModelForToy(_newPlayToy) as IPlayToyViewModel)?.OnLeaving?.Invoke();

            // Undo first lets the new toy's view model run its leaving command. It then reverses
            // master play, target clearing and the old toy's leaving command before restoring the
            // previous active toy.
            if (_leavingNewCmd != null)
            {
                //Await this 
                await DoNestedCommand(_leavingNewCmd);
            }

            if (_masterPlayNewCmd != null)
            {
                await _masterPlayNewCmd.Undo();
            }

            if (_setTgtCmd != null)
            {
                await _setTgtCmd.Undo();
            }

            if (_leavingOldCmd != null)
            {
                await _leavingOldCmd.Undo();
            }

            Facade.PlayToysManager.SetActivePlayToy(_previousPlayToy);

            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            Facade.PlayToysManager.SetActivePlayToy(_newPlayToy);

            //Let the last play toy view model know we are leaving it 
            _leavingOldCmd = (Facade.ViewModelForToy(_previousPlayToy) as IPlayToyViewModel)?.OnLeaving?.Invoke();

            if (_leavingOldCmd != null)
            {
                //Await this 
                await DoNestedCommand(_leavingOldCmd);
            }


            if (_setTgtCmd != null)
            {
                await _setTgtCmd.Redo();
            }

            if (_masterPlayNewCmd != null)
            {
                await _masterPlayNewCmd.Redo();
            }

            if (_leavingNewCmd != null)
            {
                await _leavingNewCmd.Undo();
            }

            RequestDirtSweep();

        }

        public override string Description
        {
            get
            {
                if (_newPlayToy == null)
                {
                    return Strings.ClearActiveAction;
                }
                // Null until Do has created a master play command, and stays null when the view
                // model returned none.
                return _masterPlayNewCmd?.Description;
            }
            set { }
        }
    }
}
