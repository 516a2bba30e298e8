/*
 * Drives playback through the toys of one play list. It tracks the active toy, finds the next or
 * previous toy whose view model is not marked Skip, and runs it with RunPlayToyCommand. The
 * constructor finds the view model of the cubby that holds the list, retrying in the background
 * until it exists. Once that view model is set, a subscription to its Children collection
 * recomputes the first playable toy and re-raises CanExecute on the next, previous and
 * play-from-beginning commands. PlaybackInProgress marks continuous playback and is passed to each
 * run in inverted form. Disposing releases the collection and culture subscriptions.
 */
using JetBrains.Annotations;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Play_Toys;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;
using ICommand = System.Windows.Input.ICommand;

namespace UI.BusinessLogic.Managers
{
    public class PlayToysManager : RefreshableVmBase, IPlayToysManager, IRefreshable
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Replaced whenever a new cubby view model is set, and disposed in OnDispose.
        /// </summary>
        private IDisposable _playlistChangedToken;
        private IDisposable _cultureChangedToken;
        private ICubbyViewModel _playlistCubbyViewModel;
        /// <summary>
        /// The first toy whose view model has Skip == false. While it is null, all three playback
        /// commands are disabled.
        /// </summary>
        private PlayToy _firstNonSkippablePlayToy;
        private List<IUserAction> _addActions = null;
        private bool _playbackInProgress = false;
        private AsyncDelegateCommand _nextPlayTarget;
        private AsyncDelegateCommand _previousPlayTarget;
        private AsyncDelegateCommand _playFromBeginningTarget;

        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PlayToysManager");


        public PlayToysManager(IFacade facade, PlayList playListToy)
        {
            _facade = facade;
            ActivePlayList = playListToy;

            // Under unit tests no culture handler is registered, so _cultureChangedToken stays
            // null; OnDispose allows for that.
            if (GARSALIA.Core.Globals.InUnitTest == false)
            {
                _cultureChangedToken = GARSALIA.Core.Globals.CultureChangedEvent.Register(
                    GARSALIA.Core.CultureEvents.AfterCultureChanged,
                    (_) => OnCultureChanged());
            }
            // ViewModelForCubby can return null here; the retry below covers that case.
            var cubby = playListToy.GetFirstHolderOfMe();
            PlaylistCubbyViewModel = _facade.ViewModelForCubby(cubby);
            if (PlaylistCubbyViewModel == null)
            {
                // This will happen when loading a wrapper from a building. Keep retrying until the view model is available.
                Task.Run(async () =>
                {
                    // Polls every 50 ms on a thread-pool thread and stops only once a non-null
                    // view model is returned, so the setter and its notifications run on that
                    // thread.
                    while (PlaylistCubbyViewModel == null) //Once it's not null, will be a "default" play list, so stop trying.
                    {
                        await Task.Delay(50);
                        PlaylistCubbyViewModel = _facade.ViewModelForCubby(cubby);
                    }
                });
            }
        }

        protected override void OnDispose()
        {
            _playlistChangedToken?.Dispose();
            _cultureChangedToken?.Dispose();

            base.OnDispose();
        }

        public ICubbyViewModel PlaylistCubbyViewModel
        {
            get => _playlistCubbyViewModel;
            private set
            {
                // Assigning the same instance does nothing, so no duplicate subscription is made.
                if (value == _playlistCubbyViewModel) return;
                _playlistCubbyViewModel = value;
                RaisePropertyChanged(nameof(PlaylistCubbyViewModel));

                // The old subscription is disposed before the new one is made, so only one
                // Children collection is observed at a time.
                if (value != null)
                {
                    // Remove event handler from the old list
                    _playlistChangedToken?.Dispose();
                    _playlistChangedToken = ((System.Collections.Specialized.INotifyCollectionChanged)value.Children).ObserveCollectionChanged().Subscribe((_) =>
                    {
                        UpdateCanPlayNextPrevious();
                    });
                }
                // Runs at once because the list may already hold toys before any collection change
                // arrives.
                UpdateCanPlayNextPrevious();
            }
        }

        /// <summary>
        /// A toy with no view model has a null Skip, which is not equal to false, so it counts as
        /// skipped. The CanExecute notifications are sent through the UI dispatcher because this
        /// method is also reached from collection-change handlers and from the background retry.
        /// </summary>
        public void UpdateCanPlayNextPrevious()
        {
            _firstNonSkippablePlayToy = ActivePlayList.GetPlayToys()
                        .FirstOrDefault(p => ((IPlayToyViewModel)p.GetViewModel(_facade))?.Skip == false);

            GarsaliaLightVmBase.Dispatcher.BeginInvoke(new Action(() =>
            {
                NextPlayTarget.RaiseCanExecuteChanged();
                PreviousPlayTarget.RaiseCanExecuteChanged();
                PlayFromBeginningTarget.RaiseCanExecuteChanged();
            }));
        }


        /// <summary>
        /// Built once on first read, so OnCultureChanged updates the same instances that callers
        /// received earlier.
        /// </summary>
        public List<IUserAction> AddActions
        {
            get
            {
                return _addActions ?? (_addActions = new List<IUserAction>()
                {
                    new AddPlayToyUserAction<PlayInstruction>(_facade,
                        newPlayToyName: () => Strings.Show_Message,
                        menuName:() => Strings.Show_Message),
                    new AddSetMeasurementTargetPlayToyUserAction(_facade),
                    new AddPlayToyWithDataFromPromptUserAction<PlayReport, ReportToy>(_facade,
                        newPlayToyName: () => Strings.Show_Report,
                        promptText: () => Strings.Select_Report,
                        menuName:() => Strings.Show_Report),
                    new AddPlayToyWithDataFromPromptUserAction<PlaySaveReport, ReportToy>(_facade,
                        newPlayToyName: () => Strings.Save_Report,
                        promptText: () => Strings.Select_Report,
                        menuName:() => Strings.Save_Report),
                    new AddPlayToyWithDataFromPromptUserAction<PlayWatchWindow, WatchWindowToy>(_facade,
                        newPlayToyName: () => Strings.Show_Hide_Watch_Window,
                        promptText: () => Strings.Select_Watch_Window,
                        menuName:() => Strings.Show_Hide_Watch_Window),
                    new AddPlayToyWithDataFromPromptUserAction<PlayAlignment, Alignment>(_facade,
                        newPlayToyName: () => Strings.SetAlignmentState,
                        promptText: () => Strings.SelectTheAlignmentToActivateOrDeactivate,
                        menuName:() => Strings.SetAlignmentState),
					new AddPlayToyWithDataFromPromptUserAction<PlayInstrumentConnection, Instrument>(_facade,
						newPlayToyName: () => Strings.Connect_Disconnect_Instrument,
						promptText: () => Strings.Select_the_instrument_to_connect_or_disconnect,
						menuName: () => Strings.Connect_Disconnect_Instrument),
					new AddPlayToyWithDataFromPromptUserAction<PlayJumpInstrument, Instrument>(_facade,
						newPlayToyName: () => Strings.Jump_Instrument,
						promptText: () => Strings.Choose_an_instrument_,
						menuName:() => Strings.Jump_Instrument),
					 new AddPlayFrozenStateUserAction(_facade,
						menuName: () => Strings.Freeze_Thaw),
				   new AddPlayToyWithDataFromPromptUserAction<PlaySetProbe, Instrument>(_facade,
						newPlayToyName: () => Strings.Set_Probe_Reflector,
						promptText: () => Strings.Select_the_Target_Instrument,
						menuName:() => Strings.Set_Probe_Reflector),
					new AddPlayToyWithDataFromPromptUserAction<PlaySetTooling, Instrument>(_facade,
						newPlayToyName: () => Strings.Set_Instrument_Tooling,
						promptText: () => Strings.Select_the_Target_Instrument,
						menuName:() => Strings.Set_Instrument_Tooling)
				});
            }
        }

        /// <summary>
        /// Gets the active play toy.
        /// </summary>
        /// <value>The active play toy.</value>
        public PlayToy ActivePlayToy { get; private set; }

        /// <summary>
        /// Gets the active play list.
        /// </summary>
        /// <value>The active play list.</value>
        public PlayList ActivePlayList { get; }

        /// <summary>
        /// Toggles playback. While playback is running it only clears the flag. Otherwise it sets
        /// the flag and runs the first playable toy; because the flag was just set, the third
        /// argument is false. With no playable toy the flag stays set and nothing runs.
        /// </summary>
        private async Task PlayFromBeginningOrStopPlayback()
        {
            if (PlaybackInProgress)
                PlaybackInProgress = false;
            else
            {
                PlaybackInProgress = true;

                var target = _firstNonSkippablePlayToy;
                if (target != null)
                {
                    var cub = new RunPlayToyCommand(_facade, target, !PlaybackInProgress);
                    await cub.Run();
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently playing target.
        /// </summary>
        /// <value>The currently playing target.</value>
        [CanBeNull]
        public PlayToy CurrentlyPlayingToy { get; set; }
        /// <summary>
        /// PlayNext and PlayPrevious cancel this command's token before starting another toy.
        /// </summary>
        public ICommandBase CommandInProgress { get; set; }

        public void StopPlayback()
        {
            PlaybackInProgress = false;
        }

        /// <summary>
        /// Plays the HUD's "next" sound cue when a primary HUD exists, cancels the running command,
        /// then runs the next unskipped toy. That toy can be null at the end of the list or in
        /// quick comparison mode, and it is passed on as it is.
        /// </summary>
        public async Task PlayNext()
        {
            if(_facade.InstManager.PrimaryHudModel != null)
                _facade.InstManager.PrimaryHudModel.SoundManager.OnWentToNextTarget();

            CommandInProgress?.CancelToken?.Cancel();
            var cub = new RunPlayToyCommand(_facade, GetNextUnskippedPlayToy(), !PlaybackInProgress);
            await cub.Run();
        }

        public async Task PlayPrevious()
        {
            if (_facade.InstManager.PrimaryHudModel != null)
                _facade.InstManager.PrimaryHudModel.SoundManager.OnWentToPreviousTarget();

            // Stepping back always ends continuous playback, which is why true is passed as the
            // third argument below.
            PlaybackInProgress = false;
            CommandInProgress?.CancelToken?.Cancel();

            var cub = new RunPlayToyCommand(_facade, GetPreviousUnskippedPlayToy(), true);
            await cub.Run();
        }

        public bool PlaybackInProgress
        {
            get { return _playbackInProgress; }
            set
            {
                if (value != _playbackInProgress)
                {
                    _playbackInProgress = value;
                    RaisePropertyChanged("PlaybackInProgress");
                }
            }
        }

        /// <summary>
        /// Searches in a circle, starting at the active toy itself and wrapping once. With 4 toys
        /// and the active one at index 2, it checks 2, 3, 0, 1. With no active toy it starts at 0;
        /// an active toy that is not in the list gives null. Only
        /// PlayToyWithData&lt;MetrologyBuildingToy&gt; entries whose data is dataToy match.
        /// </summary>
        public PlayToy GetNextPlayToyForData(MetrologyBuildingToy dataToy)
        {
            if (dataToy == null) return null;
            var thingList = ActivePlayList.GetPlayToys();
            if (thingList.Count < 1) return null;
            int curIndex = 0;
            if (ActivePlayToy != null)
            {
                curIndex = thingList.IndexOf(ActivePlayToy);
                if (curIndex == -1) return null;
            }

            int startIndex = curIndex;
            do
            {
                if (thingList[curIndex] is PlayToyWithData<MetrologyBuildingToy> currentTarget && currentTarget.GetData() == dataToy) return currentTarget;
                curIndex++;
                if (curIndex == thingList.Count)
                    curIndex = 0;
            } while (curIndex != startIndex);

            return null;
        }

        /// <summary>
        /// Searches forward from the toy after the active one and does not wrap; reaching the end
        /// gives null. A null or missing active toy makes IndexOf return -1, so the search starts
        /// at index 0. Toys without a view model are logged and passed over.
        /// </summary>
        public PlayToy GetNextUnskippedPlayToy()
        {
            if (_facade.State.QuickComparisonMode) return null;

            var thingList = ActivePlayList.GetPlayToys();
            if (thingList.Count == 0)
                return null;
            var curIndex = thingList.IndexOf(ActivePlayToy);
            do
            {
                curIndex++;
                if (curIndex >= thingList.Count) return null;
                var nextPlaytoy = thingList[curIndex];
                var vm = (IPlayToyViewModel)_facade.ViewModelForToy(nextPlaytoy);
                if (vm == null)
                    logger.Debug(nextPlaytoy.Name + " has no corresponding viewmodel!");

                if (vm?.Skip == false) return nextPlaytoy;
            } while (true);
        }

        /// <summary>
        /// Searches backward from the toy before the active one and does not wrap. With the active
        /// toy at index 0, the index drops to -1 at once and null is returned.
        /// </summary>
        private PlayToy GetPreviousUnskippedPlayToy()
        {
            if (_facade.State.QuickComparisonMode) return null;

            var thingList = ActivePlayList.GetPlayToys();
            if (thingList.Count == 0)
                return null;
            var curIndex = thingList.IndexOf(ActivePlayToy);

            // A missing or null active toy starts the backward search from the last toy.
            if (curIndex == -1)
                curIndex = thingList.Count;

            do
            {
                curIndex--;
                if (curIndex == -1) return null;
                var nextPlaytoy = thingList[curIndex];
                var vm = (IPlayToyViewModel)_facade.ViewModelForToy(nextPlaytoy);
                if (vm?.Skip == false) return nextPlaytoy;
            } while (true);
        }

        /// <summary>
        /// Returns the first PlayMeasurementTarget in list order whose measurement target is == to
        /// target; a null target returns null without scanning.
        /// </summary>
        public PlayMeasurementTarget GetFirstPlayMeasurementTargetForTarget([CanBeNull]IMeasurementTarget target)
        {
            if (target == null) return null;
            foreach (var toy in ActivePlayList.GetPlayToys())
            {
                if (toy is PlayMeasurementTarget measToy && measToy.GetMeasurementTarget() == target)
                    return measToy;
            }
            return null;
        }

        /// <summary>
        /// Setting the current toy again does nothing. Otherwise the property change is raised, and
        /// then IsActive is raised on both the previous and the new toy's view models.
        /// </summary>
        public void SetActivePlayToy(PlayToy playToy)
        {
            if (playToy == ActivePlayToy) return;
            var previous = ActivePlayToy;
            ActivePlayToy = playToy;
            RaisePropertyChanged("ActivePlayToy");
            // This property is used to style toy-views, so get the active viewmodel and trigger any InputChanged
            UpdateViewModelsForPlayToyChange(previous, ActivePlayToy);
        }

        /// <summary>
        /// A toy whose view model is null or is not an IPlayToyViewModel is passed over by the type
        /// pattern.
        /// </summary>
        private async void UpdateViewModelsForPlayToyChange(PlayToy previousPlayToy, PlayToy newPlayToy)
        {
            if (_facade.ViewModelForToy(previousPlayToy) is IPlayToyViewModel oldVm)
                oldVm.RaisePropertyChanged(nameof(IPlayToyViewModel.IsActive));

            if (_facade.ViewModelForToy(newPlayToy) is IPlayToyViewModel newVm)
                newVm.RaisePropertyChanged(nameof(IPlayToyViewModel.IsActive));
        }

        /// <summary>
        /// Reading AddActions here builds the list if it does not exist yet, so every add action
        /// receives the culture change.
        /// </summary>
        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            foreach (var addAction in AddActions)
                addAction.OnCultureChanged();
        }

        /// <summary>
        /// All three commands share the same CanExecute test, which only checks whether any
        /// playable toy exists, not the position in the list. Each command is created once so that
        /// the RaiseCanExecuteChanged calls reach the bound instance.
        /// </summary>
        public IAsyncCommand NextPlayTarget =>
            _nextPlayTarget ?? (_nextPlayTarget = new AsyncDelegateCommand((o) => PlayNext(), (o) => _firstNonSkippablePlayToy != null));

        public IAsyncCommand PreviousPlayTarget =>
            _previousPlayTarget ?? (_previousPlayTarget = new AsyncDelegateCommand((o) => PlayPrevious(), (o) => _firstNonSkippablePlayToy != null));

        public IAsyncCommand PlayFromBeginningTarget =>
            _playFromBeginningTarget ?? (_playFromBeginningTarget = new AsyncDelegateCommand((o) => PlayFromBeginningOrStopPlayback(), (o) => _firstNonSkippablePlayToy != null));

    }
}
