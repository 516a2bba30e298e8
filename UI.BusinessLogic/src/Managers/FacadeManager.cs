using DryIoc;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using GARSALIA.Instruments;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Composition;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Injection;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using GARSALIA.Geometry;
using System.Diagnostics;
using System.Security.Authentication;
using GARSALIA.Instruments.HostView;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Managers
{
    [Export(typeof(IFacadeManager))]
    [Shared]
    public sealed class FacadeManager : GarsaliaLightVmBase, IFacadeManager
    {
        /// <summary>
        /// Unable to so much as open a new file for writing
        /// Typically this happens because the file is marked read-only
        /// </summary>
        private class ReadOnlyException : Exception
        {
            public ReadOnlyException(string filePath) : base(Strings.The_file_is_read_only_)
            {
            }
        }

        #region class data

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(FacadeManager));

        // part of the Singleton pattern -- only one of us allowed per process
        private static IFacade _activeFacadeRef = null; // singleton

        private FacadeAutoSaver _facadeAutoSaver;
        private static readonly GarsaliaThreadSafeDictionary<Building, IFacade> _facadeLookup = new GarsaliaThreadSafeDictionary<Building, IFacade>();

#endregion class data

        #region Constructors
        [ImportingConstructor]
        public FacadeManager()
        {
        }

        /// <summary>
        /// Final initialization invoked after the constructor --
        /// overrides often call the base implementation before doing their
        /// initialization.
        /// </summary>
        /// <returns>Nothing</returns>
        private async Task Initialize()
        {
            if (!Globals.InUnitTest)
            {
                _facadeAutoSaver = new FacadeAutoSaver(() => ActiveFacade);
            }
        }

        /// <summary>
        /// This reads the container registration rather than _activeFacadeRef, so it gives null
        /// after a dispose-only NewFacade.
        /// </summary>
        private static IFacade ActiveFacade => IoC.Current.Container.GetInstance<IFacade>();

        #endregion Constructors

        #region Methods

        public ICollection<IFacade> AllFacades => _facadeLookup.Values;

        public void AddFacade(IFacade facade)
        {
            // Facades without a building, or whose building is already a key, are ignored, so the
            // first facade added for a building stays in the lookup.
            if (facade.Building != null && !_facadeLookup.ContainsKey((Building)facade.Building))
            {
                _facadeLookup.Add((Building)facade.Building, facade);
            }
        }

        public void ApplyApplicationSettingsToBuildingForAllFacades()
        {
            foreach (KeyValuePair<Building, IFacade> keyValuePair in _facadeLookup)
            {
                keyValuePair.Value?.ApplyApplicationSettingsToBuilding();
            }
        }

        public Task<LoadFileResult> OpenFile(string filePath, bool rebuild = false)
        {
            async Task<LoadFileResult> Act()
            {
                LoadFileResult result = await LoadFile(filePath, rebuild);
                // UnableToRestoreFacade still carries a usable facade built around the recovered building,
                // so it is activated just like a full success; every other status returns without
                // touching the active document.
                if (result.Result != LoadFileDescription.NoError && result.Result != LoadFileDescription.UnableToRestoreFacade)
                {
                    return result;
                }

                await ActivateFacade(result.LoadedFacade, true);

                return result;
            }

            return Task.Run(Act);
        }

        public Task<LoadFileResult> LoadFile(string filePath, bool rebuild = false)
        {
            async Task<LoadFileResult> Act()
            {
                LoadFileResult result = new LoadFileResult { Result = LoadFileDescription.NoError };

                if (!File.Exists(filePath))
                {
                    result.Result = LoadFileDescription.FileDoesNotExist;
                    return result;
                }

                using TimeObserver tmAll = new TimeObserver(nameof(LoadFile));
                try
                {
                    // ExitOnError is turned off for the length of the load so that an unresolved
                    // type in the file reaches the catch below instead of ending the process; the
                    // finally block turns it back on whichever way the load ends.
                    if (Injector != null) // unit tests
                    {
                        Injector.GetInstance<IAssemblyResolver>().ExitOnError = false;
                    }

                    using FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    (Facade.Facade loadedFacade, MetrologyBuilding data) = DeserializeFile(filePath, rebuild, ref result, fs);
                    // No facade segment was read, either because only the building could be
                    // recovered or because the full load lacked a facade. A fresh facade is
                    // wrapped around the recovered building and the result is marked
                    // UnableToRestoreFacade, which OpenFile still activates.
                    if (loadedFacade == null)
                    {
                        logger.Debug("loadedFacade is null!");
                        loadedFacade = new Facade.Facade(data, true);
                        result.Result = LoadFileDescription.UnableToRestoreFacade;
                    }

                    // The building has to be registered before ReattachBuilding runs, and the
                    // entry is removed again if reattaching throws, so a failed load leaves no
                    // orphan in the lookup.
                    _facadeLookup.Add(data, loadedFacade);
                    try
                    {
                        await loadedFacade.ReattachBuilding(data);
                    }
                    catch
                    {
                        result.Result = LoadFileDescription.UnableToRestoreFacade;
                        _facadeLookup.Remove(data);
                        throw;
                    }

                    IFacade newFacade = loadedFacade;
                    PostLoadOperations(data);
                    newFacade.FilePath = filePath;

                    result.LoadedFacade = newFacade;
                    newFacade.RequestDirtSweep();
                    return result;
                }
                catch (Exception exception)
                {
                    // Access and security errors return FileUnreadable straight away and skip the
                    // rebuild retry below, since reading the building alone would meet the same
                    // denial.
                    if ((exception is UnauthorizedAccessException) || (exception is System.Security.SecurityException))
                    {
                        logger.Error(@"Unable to open file " + filePath + @". It is unreadable.", exception);
                        result.Result = LoadFileDescription.FileNotReadable;
                        return result;
                    }

                    logger.Error(@"Unable to load project file. Error 7754", exception);
                    result.LoadedFacade = null;
                    // A status already set by an earlier step, such as UnableToRestoreFacade after
                    // ReattachBuilding threw, is kept; only a load that still claimed success is
                    // turned into UnableToWrapBuilding.
                    if (result.Result == LoadFileDescription.NoError)
                    {
                        result.Result = LoadFileDescription.UnableToWrapBuilding;
                    }
                }
                finally
                {
                    using (new TimeObserver("LoadFile:Finally block"))
                    {
                        TakeOutTheTrash();
                        if (Injector != null) // unit tests
                        {
                            Injector.GetInstance<IAssemblyResolver>().ExitOnError = true;
                        }
                        _facadeAutoSaver?.InitAutoSave();
                    }
                }

                if (!rebuild)
                {
                    // A failed normal load is retried once with rebuild set, which reads only the
                    // MetrologyBuilding segment; a failure during that retry ends here as
                    // UnableToWrapBuilding, so the recursion is at most one level deep.
                    result = await LoadFile(filePath: filePath, true);
                }
                else
                {
                    logger.Error(@"Unable to wrap building.. #209");
                    result.Result = LoadFileDescription.UnableToWrapBuilding;
                }

                return result;
            }

            return Task.Run(Act);
        }

        private static (Facade.Facade Facade, MetrologyBuilding MetrologyBuilding) DeserializeFile(
            string filePath,
            bool rebuild,
            ref LoadFileResult result,
            FileStream fs)
        {
            // Anoying. Without this trace there's no info about what this class lister
            // is doing. So we have to log this as an INFO to make sure it's always there.
            logger.Info("Loading: " + filePath);

            Facade.Facade newFacade = null;
            MetrologyBuilding data = null;
            FileSegment key = null;

            using (new TimeObserver("Deserialize the file and GC"))
            {
                SegmentedFacadeFile sf = new SegmentedFacadeFile();
                if (rebuild)
                {
                    // Attempting to load a partial
                    if (!sf.LoadPartial(fs, new List<string> { "MetrologyBuilding" }))
                    {
                        sf = null;
                    }

                    key = sf?.FindSegment("MetrologyBuilding");
                    data = key?.data as MetrologyBuilding;
                    data?.PostDeserialize();
                }
                else
                {
                    // Normal operation
                    if (!sf.Load(fs))
                    {
                        // See if we can rebuild the building at least
                        if (!sf.LoadPartial(fs, new List<string> { "MetrologyBuilding" }))
                        {
                            sf = null; // nothing worked
                        }

                        key = sf?.FindSegment("MetrologyBuilding");
                        data = key?.data as MetrologyBuilding;
                        data?.PostDeserialize();
                    }
                    else
                    {
                        key = sf?.FindSegment("MetrologyBuilding");
                        data = key?.data as MetrologyBuilding;
                        data?.PostDeserialize();

                        newFacade = sf?.FindSegment("FacadeKey")?.data as Facade.Facade;
                    }
                }

                // Schema values below 1 are rejected. Save always writes the building segment with
                // schema 1, so a segment without that mark is refused even when it deserialized.
                if ((key != null) && (key.schema < 1ul))
                {
                    logger.Error(@"Trying to load a file that is too old...we're gonna blow");
                    data = null; // enough torture!
                }

                // Throwing here sends LoadFile to its catch block, which starts the rebuild retry
                // when this was a normal load.
                if (data == null)
                {
                    throw new SerializationException(@"Unable to extract MetrologyBuilding");
                }

                // Any load that ends without a facade segment is reported as InvalidFormat,
                // including a partial load after Load failed.
                if (newFacade == null)
                {
                    result.Result = LoadFileDescription.UnableToRestoreFacade;
                }
            }

            return (newFacade, data);
        }

        public Task<(Cubby mergeFolder, LoadFileResult loadStatus)> MergeFile(string filePath, Toy parentToy)
        {
            async Task<(Cubby Cubby, LoadFileResult Result)> Act()
            {
                LoadFileResult result = await LoadFile(filePath);
                // Unlike OpenFile, a merge accepts only a full success, so a file recovered as
                // InvalidFormat is never merged.
                if (result.Result != LoadFileDescription.NoError)
                {
                    return (null, result);
                }

                // ok...found the sucker.
                Cubby toBeCubby = await ActiveFacade.Merge(result.LoadedFacade, Path.GetFileName(filePath), parentToy);

                return (toBeCubby, result);
            }

            return Task.Run(Act);
        }


        public Task<SaveState> Save(IFacade instance, string inFileName)
        {
            SaveState Act()
            {
                SaveState ans = SaveState.Success; // optimism!!
                try
                {
                    // Probing the target with its own exclusive stream separates a read-only or
                    // locked file from a serialization failure. The lock is released first so that
                    // the process's own lock does not make the probe fail.
                    if (File.Exists(inFileName))
                    {
                        // First release our current lock, then try to write over without creating new file
                        instance.ReleaseFileLock();
                        try
                        {
                            using (new FileStream(inFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                // Try to open the stream for writing. If you can't then it is either read-only or has a file lock on it. Don't save.
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error(@"Unable to open file to save", e);

                            // We are about to fall out of this guard clause and do our standard save-as-but-read-only operation
                            throw new ReadOnlyException(inFileName);
                        }
                    }

                    instance.FilePath = inFileName;

                    using (Stream sw = new FileStream(inFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // Anoying. Without this trace there's no info about what this class lister
                        // is doing. So we have to log this as an INFO to make sure it's always there.
                        logger.Info(@"Saving: " + inFileName);

                        SegmentedFacadeFile sf = new SegmentedFacadeFile();
                        sf.Segments.Add(new FileSegment
                        {
                            key = "MetrologyBuilding",
                            data = instance.Building,
                            schema = 1ul
                        });
                        sf.Segments.Add(new FileSegment
                        {
                            key = "FacadeKey",
                            data = instance
                        });
                        // When the full save fails, the facade segment is dropped and only the
                        // building is written again, so the file can still be reopened through the
                        // partial-load path. The answer then loses IsFacadeSave but keeps
                        // IsFileSave.
                        if (!sf.Save(sw))
                        {
                            ans &= ~SaveState.FacadeSaved;
                            // Index 1 is the FacadeKey segment added just above; the
                            // MetrologyBuilding segment stays at index 0.
                            sf.Segments.RemoveAt(1);
                            logger.Error("Could not save the facade!");
                            if (!sf.Save(sw))
                            {
                                throw new SerializationException();
                            }
                        }
                    }

                    // The saved event, the reset change count and the lock come back only after
                    // the stream is closed; any failure skips all three, which leaves the document
                    // counted as changed.
                    Aggregator.GetEvent<SavedProjectEvent>().Publish(null);
                    instance.DocumentChangeCount = 0;

                    // Restore our lock on this facade
                    instance.ObtainFileLock();
                }
                catch (ReadOnlyException readOnlyException)
                {
                    logger.Error(@"Could not save the facade (nor the building)! " + inFileName + @" is read-only",
                        readOnlyException);
                    ans |= SaveState.FileIsReadOnly;
                    ans &= ~SaveState.BuildingSaved;
                }
                catch (Exception exception)
                {
                    logger.Error(@"Could not save the facade (nor the building)!", exception);
                    ans &= ~SaveState.BuildingSaved;
                }

                return ans;
            }

            return Task.Run(Act);
        }

        private void PostLoadOperations(MetrologyBuilding data)
        {
            using (new TimeObserver(nameof(PostLoadOperations)))
            {
                data.PostLoadConsistencyCheck();
            }
        }

        private async Task ActivateFacade(IFacade loadedFacade, bool bDisposeOldFacade)
        {
            // FacadeWillDie is raised while the old facade can still be resolved from the
            // container, before PrepSystemForNewFacade disposes it.
            await PrepareForFacadeToDie();

            // Wipe out memory and dispose of the old facade if necessary
            await PrepSystemForNewFacade(bDisposeOldFacade);

            // Must restore the lock on this file we're essentially taking ownership of it now
            loadedFacade.ObtainFileLock();

            _activeFacadeRef = loadedFacade;

            // In an ideal world this would not be necessary. But the new version of dry (2.6.x) seemds to not release
            // previous registrations. So attempting a second registration for these two conatiners results in a (very familiar)
            // data binding exception in the framework. We could do a RegisterOrReplace but perhaps we do not entirely trust
            // running such a method during the middle of the app's life.
            DryCannoli.DryContainer.Unregister<IFacade>();
            DryCannoli.DryContainer.Unregister<DisplayConverter>();

            DryCannoli.DryContainer.RegisterInstance<IFacade>(_activeFacadeRef, ifAlreadyRegistered: IfAlreadyRegistered.Replace, setup: Setup.With(asResolutionCall: true, weaklyReferenced: true));
            // The converter comes from the active building and may be null when the facade has no
            // building.
            DryCannoli.DryContainer.RegisterInstance<DisplayConverter>(_activeFacadeRef.Building?.Converter, ifAlreadyRegistered: IfAlreadyRegistered.Replace, setup: Setup.With(asResolutionCall: true, weaklyReferenced: true));

            // The graphics refresh and the workspace switch wait until queued building changes
            // have been applied, so they see the loaded model in full.
            await loadedFacade.WaitForBuildingChangeQueueToCatchUp();
            // Make sure every object is in place
            loadedFacade.RequestGraphicsUpdateForAllObjects();

            Injector.GetInstance<IWorkspaceManager>().SetFacade(loadedFacade);

            await Notifier.FireAppEvent(AppProjectEvent.DidGenerateFacade, new DidGenerateFacadePayload(loadedFacade, true));
        }

        public IFacade FacadeForBuilding(Building building)
        {
            // Pretty simple. Using a dictionary we can look-up the facade by its _building reference.
            if (building == null)
            {
                logger.Debug(@"----WARNING! FacadeForBuilding called with a null building! This should not happen----");
                return null;
            }

            // A building with no registered facade gives null, the same result as a null argument.
            return _facadeLookup.ContainsKey(building) ? _facadeLookup[building] : null;
        }

        public void OnFacadeDisposed(MetrologyBuilding building)
        {
            if ((building != null) && _facadeLookup.ContainsKey(building))
            {
                _facadeLookup.Remove(building);
            }
        }

        #region IDisposable

        protected override void OnDispose()
        {
            _facadeAutoSaver?.Dispose();

            // Every facade in the lookup is disposed, not only the active one, and the lookup is
            // cleared afterwards because it is static.
            foreach (IFacade facade in _facadeLookup.Values)
            {
                facade.Dispose();
            }
            _facadeLookup.Clear();

            _activeFacadeRef = null;
            base.OnDispose();
        }

        #endregion IDisposable

        private async Task PrepSystemForNewFacade(bool disposeOld)
        {
            using (new TimeObserver("PrepSystemForNewFacade()"))
            {
                ApplicationRuntimeState.Instance.MouseOverFeatureText = null;

                //////////////////////////////////////////////////////////////////
                // Free a lot of memory here -- lets do it on another thread though -- and make sure the new data has come in before re-forcing the GC
                //////////////////////////////////////////////////////////////////

                _ = Task.Run(() =>
                {
                    using (new TimeObserver("Flush cache data"))
                    {
                        ProviderStubHub.CADAnalysis.FlushCachedData();
                    }
                });

                // Next we release the old facade. This will also compress _ __ facadeLookup
                if (disposeOld && !Globals.InUnitTest)
                {
                    using (new TimeObserver("Dispose of old facade"))
                    {
                        // The field is cleared before Dispose so nothing reaches a facade that is
                        // partly disposed. Disposal is skipped in unit tests, where the old facade
                        // stays alive.
                        IDisposable oldFacade = _activeFacadeRef;
                        _activeFacadeRef = null;
                        oldFacade?.Dispose();
                    }
                }
            }
        }

        // ops...this wants to force a dispose on any or all previous facades and buildings if present.
        // Set them to null upon completion
        public async Task<StartupFacadeStatus> Startup()
        {
            await Initialize();
            await NewFacade(false);

            // The status always reports that startup did not come from a file, so
            // StartupInstrument takes its else branch.
            StartupFacadeStatus status = new StartupFacadeStatus(false, null);
            string filePath = ApplicationRuntimeState.Instance.StartupFilePath;

            // The startup file is not opened here. It is opened once StartupHasCompleted fires,
            // and the handler then removes itself and clears StartupFilePath so it runs only once.
            if (File.Exists(filePath))
            {
                IDisposable token = null;
                token = Notifier.RegisterAppEvent(AppProjectEvent.StartupHasCompleted, async _ =>
                {
                    ApplicationRuntimeState.Instance.StartupFilePath = null;
                    FacadelessRunner.RunOpenFile(filePath, false);
                    token.Dispose();
                });
            }

            return status;
        }

        public async Task StartupInstrument(StartupFacadeStatus status)
        {
            // First check to see if we started from file
            if (status.StartFromFile)
            {
                // Check to see if there is an instrument definition
                if ((status.LoadResult != null) && (status.LoadResult.Result == LoadFileDescription.NoError))
                {
                    ConnectInstrumentFileOpenCommand command = new ConnectInstrumentFileOpenCommand(status.LoadResult.LoadedFacade);
                    await command.Run();
                }
            }
            else
            {
                // Do not start up normally if we have a file. We're expecting a canceling popup dialog. :)
                if (!File.Exists(ApplicationRuntimeState.Instance.StartupFilePath))
                {
                    await Task.Run( async ()=> await ConnectInstrumentUserAction.AddDefaultInstrument( ActiveFacade));
                }
            }
        }

        /// <summary>
        /// Special -- only called when the app exits
        /// </summary>
        public async Task Shutdown()
        {
            await PrepareForFacadeToDie();
            Dispose();
        }

        private async Task PrepareForFacadeToDie()
        {
            // clean up the model
            IFacade current = ActiveFacade;
            if (current != null)
            {
                using (new TimeObserver("Fire FacadeWillDie event"))
                {
                    await Notifier.FireAppEvent(AppProjectEvent.FacadeWillDie, current);
                }
            }
        }

        private async Task<Facade.Facade> NewFacadeInner(bool bDisposeOldFacade)
        {
            using (new TimeObserver("PrepareForFacadeToDie and PrepSystemForNewFacade"))
            {
                await PrepareForFacadeToDie();

                // Wipe out memory and dispose of the old facade if necessary
                await PrepSystemForNewFacade(bDisposeOldFacade);
            }

            // The building is added to the lookup before Initialize so FacadeForBuilding can find
            // it during initialization; the container registrations are replaced only after the
            // workspace holds the new facade.
            Facade.Facade newFacade = new Facade.Facade(new MetrologyBuilding(), false);
            _facadeLookup.Add(newFacade.Building, newFacade);
            newFacade.SetRootCubby();

            using (new TimeObserver("Facade.Initialize()"))
            {
                newFacade.Initialize();
            }

            await newFacade.WaitForBuildingChangeQueueToCatchUp();

            Injector.GetInstance<IWorkspaceManager>().SetFacade(newFacade);
            _activeFacadeRef = newFacade;

            DryCannoli.DryContainer.Unregister<IFacade>();
            DryCannoli.DryContainer.Unregister<DisplayConverter>();

            DryCannoli.DryContainer.RegisterInstance<IFacade>(_activeFacadeRef, ifAlreadyRegistered: IfAlreadyRegistered.Replace, setup: Setup.With(asResolutionCall: true, weaklyReferenced: true));
            DryCannoli.DryContainer.RegisterInstance<DisplayConverter>(_activeFacadeRef.Building?.Converter, ifAlreadyRegistered: IfAlreadyRegistered.Replace, setup: Setup.With(asResolutionCall: true, weaklyReferenced: true));

            TakeOutTheTrash();

            return newFacade;
        }

        private void TakeOutTheTrash()
        {
            Debug.WriteLine("==================== Force garbage collection =========================");
            using (new TimeObserver("Force garbage collection"))
            {
                // Go ahead a do a forced GC at this point. Seeing exceptions after a file is opened
                // shortly after we open a file, and shortly after we do a NewFacade.Changing the GC
                // mode should force defragmentation of the LOH and avoid these exceptions.
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true);
                // The wait lets finalizers of objects freed by the collection finish before
                // loading or building continues.
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// This will kill the facade whether or not there is a "new" facade for use. Use this for
        /// real when you need to destory the facade
        /// </summary>
        public async Task NewFacade(bool justDispose = false)
        {
            Facade.Facade newFacade = null;

            try
            {
                // A dispose-only call leaves the container answering IFacade and DisplayConverter
                // with null rather than a disposed instance. The caches are cleared first so no
                // resolution that was already cached outlives the disposal.
                if (justDispose)
                {
                    await PrepareForFacadeToDie();
                    await PrepSystemForNewFacade(true);

                    DryCannoli.DryContainer.Unregister<IFacade>();
                    DryCannoli.DryContainer.Unregister<DisplayConverter>();

                    DryCannoli.DryContainer.ClearCache<IFacade>();
                    DryCannoli.DryContainer.ClearCache<DisplayConverter>();

                    DryCannoli.DryContainer.RegisterDelegate<IFacade>(_ => null, Reuse.Singleton, Setup.With(weaklyReferenced: true));
                    DryCannoli.DryContainer.RegisterDelegate<DisplayConverter>(_ => null, Reuse.Singleton, Setup.With(weaklyReferenced: true));

                    return;
                }
                else
                {
                    newFacade = await NewFacadeInner(bDisposeOldFacade: true);
                    {
                        using (new TimeObserver("InstrumentManager.Initialize"))
                        {
                            await InstrumentManager.Initialize();
                        }
                    }
                }
            }
            finally
            {
                // newFacade stays null on the dispose-only path and when NewFacadeInner throws; in
                // both cases the completion steps and the DidGenerateFacade event are skipped.
                if (newFacade != null) // could happen....
                {
                    await newFacade.DemandDirtSweep(); // blocking call
                    await newFacade.WaitForBuildingChangeQueueToCatchUp();
                    await newFacade.WaitForRefreshesToComplete();
                    await Notifier.FireAppEvent(AppProjectEvent.DidGenerateFacade,
                        new DidGenerateFacadePayload(newFacade, false));

                    if (!Globals.InUnitTest)
                    {
                        _facadeAutoSaver?.InitAutoSave();
                    }
                }
            }
        }
#endregion Methods
    }
}
