/*
 * Plays a play toy and, unless limited to that toy, keeps moving to the next unskipped toy while
 * each played view model asks to advance automatically. Each toy is played through a nested
 * SetActivePlayToyCommand. Successful ones are kept so the whole run can be undone or redone
 * together. The command registers itself as the manager's CommandInProgress and clears it again in
 * the finally block.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;


using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class RunPlayToyCommand : CommandBase
    {
        private readonly PlayToy _toyToPlay;
        private readonly bool _playJustThisToy;
        /// <summary>
        /// Holds successful per-toy commands in play order; a failed or cancelled one is never
        /// added, since SetActivePlayToyCommand already rolls back a failed master play itself.
        /// </summary>
        private readonly List<ICommandBase> _executedCommands = new List<ICommandBase>();

        public RunPlayToyCommand(IFacade facade, PlayToy toyToPlay, bool playJustThisToy) : base(facade)
        {
            _toyToPlay = toyToPlay;
            _playJustThisToy = playJustThisToy;
        }

        public override int? ProgressIndicatorDelay => null;

        public override bool IsCancelable => true;

        public override async Task Do()
        {
            var playToysMgr = Facade.PlayToysManager;
            playToysMgr.CommandInProgress = this;

            PlayToy currentPlayToy = _toyToPlay;

            try
            {
                while (true)
                {
                    var playTheToyCmd = new SetActivePlayToyCommand(Facade, currentPlayToy, true);
                    try
                    {
                        await DoNestedCommand(playTheToyCmd);
                    }
                    catch
                    {
                        // On an exception, playback state is reset before rethrowing; the finally
                        // block still runs afterwards and clears CommandInProgress again.
                        playToysMgr.PlaybackInProgress = false;
                        playToysMgr.CurrentlyPlayingToy = null;
                        playToysMgr.CommandInProgress = null;
                        RequestDirtSweep();
                        throw;
                    }

                    // If we got an exception or user cancelled, undo all and exit
                    if ((playTheToyCmd.CancelToken?.IsCancellationRequested ?? false) ||
                        !playTheToyCmd.LastResult)
                    {
                        // Undo in reverse order
                        await ReverseAndUndoCommands();
                        // Earlier toys of this run have just been undone, so a false result means
                        // nothing from the run remains applied.
                        LastResult = false;
                        return;
                    }

                    _executedCommands.Add(playTheToyCmd);

                    //Get the play toy view model that we just played
                    var vm = (IPlayToyViewModel) Facade.WaitForToyToBeWrapped(currentPlayToy);

                    if (_playJustThisToy)
                        break;

                    // The loop continues only while the view model's AutomaticallyAdvance is true
                    // and PlaybackInProgress is still set; a null view model stops it.
                    if (!(vm?.AutomaticallyAdvance ?? false) || !playToysMgr.PlaybackInProgress)
                        break;

                    // A null result goes into the next SetActivePlayToyCommand, whose null branch
                    // clears the measurement target, and lets the finally block turn playback off.
                    currentPlayToy = playToysMgr.GetNextUnskippedPlayToy();

                    // If view model is set to automatically advance, get the next one and play it
                }
            }
            finally
            {
                // Playback is switched off here only when advancing produced a null toy; stopping
                // after a single toy leaves PlaybackInProgress as it was.
                if (currentPlayToy == null)
                {
                    playToysMgr.PlaybackInProgress = false;
                }
                playToysMgr.CommandInProgress = null;
                RequestDirtSweep();
            }
        }

        public override async Task Undo()
        {
            await ReverseAndUndoCommands();
            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            _executedCommands.Reverse();
            foreach (var i in _executedCommands)
            {
                await i.Redo();
            }
            RequestDirtSweep();
        }

        private async Task ReverseAndUndoCommands()
        {
            // List.Reverse reorders the list in place, so the most recently played toy is undone
            // first.
            _executedCommands.Reverse();
            foreach (var i in _executedCommands)
            {
                await i.Undo();
            }
        }

        public override string Description { get { return Strings.Play_Action; } set {; } }
    }
}
