/*
 * User actions that add steps to the active play list by building and running add commands.
 * PlayToyUserActionBase holds the insert index and requires BuildCommand, so the command can be
 * built apart from running it. AddPlayToyUserAction adds one empty toy of type T, while
 * AddPlayToyWithDataFromSelectionUserAction adds one toy per selected item, each carrying that
 * item as its data, grouped in a MultiCommand. The sealed-off subclasses at the end only fix the
 * toy type, the data type and the localized name.
 */
using System;
using System.Linq;
using UI.BusinessLogic.Base;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Play_Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public abstract class PlayToyUserActionBase : UserAction
    {
        /// <summary>
        /// A value of -1 is the default index and is passed through to the add command unchanged.
        /// </summary>
        public int IndexToAdd { get; set; } = -1;
        protected PlayToyUserActionBase(IFacade facade) : base(facade)
        { }

        /// <summary>
        /// Returns a command without running it, so OnExecute can run it directly and other callers
        /// can take it as is; the selection-based subclass may return null.
        /// </summary>
        public abstract ICommandBase BuildCommand();
    }
    public class AddPlayToyUserAction<T> : PlayToyUserActionBase where T : PlayToy, new()
    {
        /// <summary>
        /// Held as delegates, so the name is read each time it is used rather than once at
        /// construction.
        /// </summary>
        private readonly Func<string> _newPlayToyName;
        /// <summary>
        /// Optional; when null or when it returns null, MenuTitle falls back to the formatted toy
        /// name.
        /// </summary>
        private readonly Func<string> _menuName;

        public AddPlayToyUserAction(IFacade facade, Func<string> newPlayToyName, Func<string> menuName=null) : base(facade)
        {
            _newPlayToyName = newPlayToyName;
            _menuName = menuName;
        }
        public override ICommandBase BuildCommand()
        {
            // The name delegate is called once for the name and once for the undo text.
            return new AddPlayToyCommand<T>(Facade, _newPlayToyName(), Facade.PlayToysManager.ActivePlayList,
                string.Format(Strings.Add_0_Action, _newPlayToyName()));
        }

        protected override async Task OnExecute()
        {
            var cmd = BuildCommand();
            await cmd.Run();
        }

        /// <summary>
        /// BuildCommand adds into the active play list, so the action is disabled while there is
        /// none.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return Facade.PlayToysManager.ActivePlayList != null;
        }

        public override string MenuTitle
        {
            get
            {
                // A custom menu name wins; otherwise the title is built from the new toy name.
                return _menuName?.Invoke() ?? string.Format(Strings.Add_0_Action, _newPlayToyName());
            }
        }

        /// <summary>
        /// Sorted ahead of the selection-based add actions, which use 951.
        /// </summary>
        public override int Priority => 120;
    }

    public abstract class AddPlayToyWithDataFromSelectionUserAction<T, TData> : PlayToyUserActionBase where T : PlayToyWithData<TData>, new() where TData : MetrologyBuildingToy
    {
        private readonly Func<string> _newPlayToyName;

        public AddPlayToyWithDataFromSelectionUserAction(IFacade facade, Func<string> newPlayToyName) : base(facade)
        {
            _newPlayToyName = newPlayToyName;
        }

        public override ICommandBase BuildCommand()
        {
            // One add command is built per selected item, grouped so they undo as one step. The
            // selection must be non-empty and every item must be TData; otherwise the result is
            // null.
            var selection = ContextToys;

            if (selection.Any())
            {
                if (selection.All(s => s is TData))
                {
                    // The group is named from the same delegate as its members, so undo lists one
                    // entry such as the formatted Show_Report text.
                    var multi =
                        new MultiCommand(Facade, string.Format(Strings.Add_0_Action, _newPlayToyName()));

                    foreach (var s in selection.Cast<TData>())
                    {
                        // Every member gets the same name, play list and IndexToAdd; only the data
                        // item differs. With two selected alignments, two PlayAlignment toys are
                        // added, one per alignment.
                        multi.Commands.Add(new AddPlayToyWithDataCommand<T, TData>(Facade,
                            _newPlayToyName(),
                            Facade.PlayToysManager.ActivePlayList, s,
                            string.Format(Strings.Add_0_Action, _newPlayToyName()), IndexToAdd));
                    }

                    return multi;
                }
            }

            return null;
        }

        protected override async Task OnExecute()
        {
            // The checks repeat those in BuildCommand, so nothing is built for an empty or mixed
            // selection.
            var selection = ContextToys;

            if (selection.Any())
            {
                if (selection.All(s => s is TData))
                {
                    var cmd = BuildCommand();
                    // BuildCommand returns null when its own checks fail, so this guard keeps Run
                    // from being called on null.
                    if (cmd != null)
                        await cmd.Run();
                }
            }

        }

        protected override bool OnCanExecute()
        {
            // Checked first, because every add command targets the active play list.
            if (Facade.PlayToysManager.ActivePlayList == null)
                return false;

            var selection = ContextToys;

            // An empty selection passes this check, so the action can be enabled with nothing
            // selected; OnExecute then does nothing.
            if (selection.All(s => s is TData))
                return true;

            return false;
        }

        public override string MenuTitle
        {
            get
            {
                // Unlike AddPlayToyUserAction, no custom menu name can replace this title.
                return string.Format(Strings.Add_0_Action, _newPlayToyName());
            }
        }

        /// <summary>
        /// Ranks after the plain add actions (120) when actions are sorted by Priority.
        /// </summary>
        public override int Priority => 951;
    }

    /// <summary>
    /// Each subclass only passes a name delegate; the generic arguments choose the step type and
    /// the data type the selection must match.
    /// </summary>
    public class AddPlayAlignmentUserAction : AddPlayToyWithDataFromSelectionUserAction<PlayAlignment, Alignment>
    {
        public AddPlayAlignmentUserAction(IFacade facade) : base(facade, () => Strings.SetAlignmentState) { }
    }

    public class AddPlayInstrumentConnectionUserAction : AddPlayToyWithDataFromSelectionUserAction<PlayInstrumentConnection, Instrument>
    {
        public AddPlayInstrumentConnectionUserAction(IFacade facade) : base(facade, () => Strings.Connect_Disconnect_Instrument) { }
    }

    public class AddPlayReportUserAction : AddPlayToyWithDataFromSelectionUserAction<PlayReport, ReportToy>
    {
        public AddPlayReportUserAction(IFacade facade) : base(facade, () => Strings.Show_Report) { }
    }

    public class AddPlaySaveReportUserAction : AddPlayToyWithDataFromSelectionUserAction<PlaySaveReport, ReportToy>
    {
        public AddPlaySaveReportUserAction(IFacade facade) : base(facade, () => Strings.Save_Report) { }
    }

    /// <summary>
    /// Because TData here is MetrologyBuildingToy itself, any selected item of that type passes the
    /// All check, so this action accepts a wider selection than the others.
    /// </summary>
    public class AddPlayMeasurementTargetUserAction : AddPlayToyWithDataFromSelectionUserAction<PlayMeasurementTarget, MetrologyBuildingToy>
    {
        public AddPlayMeasurementTargetUserAction(IFacade facade) : base(facade, () => Strings.Set_Measurement_Target) { }
    }

    public class AddPlayWatchWindowUserAction : AddPlayToyWithDataFromSelectionUserAction<PlayWatchWindow, WatchWindowToy>
    {
        public AddPlayWatchWindowUserAction(IFacade facade) : base(facade, () => Strings.Show_Hide_Watch_Window) { }
    }

    /// <summary>
    /// PlayInstrumentConnection, PlayJumpInstrument, PlaySetProbe and PlaySetTooling all take
    /// Instrument data, so a selection made only of instruments enables all four actions.
    /// </summary>
    public class AddPlayJumpInstrumentUserAction : AddPlayToyWithDataFromSelectionUserAction<PlayJumpInstrument, Instrument>
    {
        public AddPlayJumpInstrumentUserAction(IFacade facade) : base(facade, () => Strings.Jump_Instrument) { }
    }

    public class AddPlaySetProbeUserAction : AddPlayToyWithDataFromSelectionUserAction<PlaySetProbe, Instrument>
    {
        public AddPlaySetProbeUserAction(IFacade facade) : base(facade, () => Strings.Set_Probe_Reflector) { }
    }

    public class AddPlaySetToolingUserAction : AddPlayToyWithDataFromSelectionUserAction<PlaySetTooling, Instrument>
    {
        public AddPlaySetToolingUserAction(IFacade facade) : base(facade, () => Strings.Set_Instrument_Tooling) { }
    }
}
