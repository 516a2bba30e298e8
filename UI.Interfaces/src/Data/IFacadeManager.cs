/*
 * Owns the collection of open facades and drives their lifecycle: create, open, merge, save,
 * dispose notification and shutdown. MergeFile returns both the merge folder cubby and the load
 * result as a tuple.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Data {
    public interface IFacadeManager : IDisposable {
        ICollection<IFacade> AllFacades { get; }
        void AddFacade(IFacade facade);
        Task NewFacade(bool justDisposeCurrent = false);
        Task<LoadFileResult> OpenFile(string fileName, bool rebuild = false);
        Task<(Cubby mergeFolder, LoadFileResult loadStatus)> MergeFile(string filePath, Toy parentToy);
        IFacade FacadeForBuilding(Building building);
        Task<SaveState> Save(IFacade instance, string testFile);
        void OnFacadeDisposed(MetrologyBuilding building);
        Task Shutdown();

        Task<StartupFacadeStatus> Startup();
        /// <summary>
        /// Takes the status returned by Startup, so this second stage needs the first stage's
        /// result.
        /// </summary>
        Task StartupInstrument(StartupFacadeStatus status);
        void ApplyApplicationSettingsToBuildingForAllFacades();
    }
}
