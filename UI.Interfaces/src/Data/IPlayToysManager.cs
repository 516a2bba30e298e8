/*
 * Manages playlist playback: the active playlist and play toy, navigation commands, and awaitable
 * next and previous moves. It also looks up the next play toy for a data toy or the next unskipped
 * one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Data {
    public interface IPlayToysManager : IRefreshable {
        ICubbyViewModel PlaylistCubbyViewModel { get; }
        PlayToy ActivePlayToy { get; }

        PlayList ActivePlayList { get; }
        List<IUserAction> AddActions { get; }
        IAsyncCommand PlayFromBeginningTarget { get; }
        IAsyncCommand PreviousPlayTarget { get; }
        IAsyncCommand NextPlayTarget { get; }

        Task PlayNext();
        Task PlayPrevious();
        bool PlaybackInProgress { get; set; }
        void UpdateCanPlayNextPrevious();
        void SetActivePlayToy(PlayToy playToy);

        /// <summary>
        /// The currently playing toy and the command in progress are settable, whereas the active
        /// play toy changes only through SetActivePlayToy.
        /// </summary>
        PlayToy CurrentlyPlayingToy { get; set; }

        ICommandBase CommandInProgress { get; set; }

        PlayToy GetNextPlayToyForData(MetrologyBuildingToy dataToy);

        PlayToy GetNextUnskippedPlayToy();

        PlayMeasurementTarget GetFirstPlayMeasurementTargetForTarget(IMeasurementTarget target);
        void StopPlayback();
    }
}
