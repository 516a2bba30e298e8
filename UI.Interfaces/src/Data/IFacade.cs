/*
 * Acts as the per-document hub joining the metrology building to its view models, managers and UI
 * panels. It inherits the refresh, building-change, dirt-sweep, disposal and property-change
 * contracts, so one object answers for refresh queuing, change processing and sweeps. Cubby and
 * toy view models are reported through its create and delete callbacks. They can be looked up by
 * cubby, toy or path, and can be waited for or called back once wrapped. Commands go through an
 * undo/redo runner, and further runners can be attached, each returning a cleaner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GARSALIA.Backplane;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using Prism.Events;
using UI.Data.Data;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Graphics;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.Settings;
using UI.Interfaces.UI;

namespace UI.Interfaces.Data {
    /// <summary>
    /// Because it derives from the four manager interfaces, the facade can stand in wherever any of
    /// them is expected.
    /// </summary>
    public interface IFacade : IDisposable, IRefreshManager, IBuildingChangeManager, IDirtSweepManager, INotifyPropertyChanged {
        Task ReattachBuilding(MetrologyBuilding building);
        /// <summary>
        /// Takes another facade, a name for the merge folder and the parent toy, and returns a
        /// Cubby asynchronously.
        /// </summary>
        Task<Cubby> Merge(IFacade facadeToMerge, string nameForMergeFolder, Toy parentToy);

        /// <summary>
        /// The panel view models have setters, so they can be assigned after the facade exists.
        /// </summary>
        ICriteriaPanelViewModel CriteriaPanelViewModel { get; set; }
        IMainGraphicsViewModel MainGraphicsViewModel { get; set; }
        IToolsViewModel ToolsViewModel { get; set; }
        IPropertyMap PropertyPanelViewModel { get; set; }
        ITreeViewModel TreeViewModel { get; set; }
        IPlayListViewModel PlayListViewModel { get; set; }

        IFennoVanWorkSpaceViewModel FennoVanWorkSpaceViewModel { get; }

        IProjectionPlaneSelector ProjectionPlaneSelector { get; }

        IGraphicSettings MainGraphicSettings { get; }

        System.Collections.ObjectModel.ObservableCollection<ISavedCameraView> SavedCameraViews { get; }

        /// <summary>
        /// A settable counter, while DocumentIsDirty is read-only, so dirtiness is exposed
        /// separately from the count.
        /// </summary>
        int DocumentChangeCount { get; set; }

        bool DocumentIsDirty { get; }

        IEventAggregator EventAggregator { get; }

        ISelectionManager SelectionManager { get; }

        IWorkingFrameManager WorkingFrameManager { get; }

        IPromptingManager PromptingManager { get; }

        IFacadeRunTimeState State { get; }

        void ApplyApplicationSettingsToBuilding();

        /// <summary>
        /// A WPF command paired with a visibility flag for the turbo button.
        /// </summary>
        ICommand OnTurbo { get; }
        bool TurboButtonVisibility { get; }

        bool AllowUndoRedo { get; }

        /// <summary>
        /// Lookups from model objects to view models, with a separate existence test for cubbies;
        /// FindCubby resolves by a string path.
        /// </summary>
        bool HasViewModelForCubby(Cubby cubby);
        ICubbyViewModel ViewModelForCubby(Cubby cubby);
        IToyViewModel ViewModelForToy(Toy toy);
        ICubbyViewModel FindCubby(string cubbyPath);
        IEnumerable<IToyViewModel> AllToyViewModels { get; }
        /// <summary>
        /// Filters all toy view models to one type, constrained to implementations of
        /// IToyViewModel.
        /// </summary>
        IEnumerable<TToyViewModel> AllToyViewModelsOfType<TToyViewModel>() where TToyViewModel : IToyViewModel;

        IEnumerable<ICubbyViewModel> AllCubbyViewModels { get; }

        IUserActions UserActions { get; }

        IUndoRedoCommandRunner CommandRunner { get; }

        IMeasurementManager MeasurementManager { get; }

        IInstrumentManager InstManager { get; }

        MetrologyBuilding Building { get; }

        Backplane GetBackplane();

        IBuildingChangeHandler BuildingChangeHandler { get; }

        IFacadeContentInfo FacadeContentInfo { get; }

        string FilePath { get; set; }
        string FilePathForDisplay { get; }
        ICubbyViewModel Root { get; }

        IProjectSettings Settings { get; }

        /// <summary>
        /// Cubby deletion returns a Task and must be awaited, unlike the other three callbacks,
        /// which are synchronous.
        /// </summary>
        void OnCubbyViewModelCreated(ICubbyViewModel cubbyViewModel);
        Task OnCubbyViewModelDeleted(ICubbyViewModel cubbyViewModel);
        void OnToyViewModelCreated(IToyViewModel toyViewModel);
        void OnToyViewModelDeleted(IToyViewModel deletedToyViewModel);
        /// <summary>
        /// Takes a Thing-to-IExposeToy dictionary, the same type as ViewModelsAwaitingRestore.
        /// </summary>
        void AddViewModelsToFossilizedLookup(IDictionary<Thing, IExposeToy> lookup);
        IDictionary<Thing, IExposeToy> ViewModelsAwaitingRestore { get; }
        /// <summary>
        /// The callback variants take an action that receives the wrapped view model; the Wait
        /// variants return it directly rather than as a Task.
        /// </summary>
        void OnToyWrapped(Toy toy, System.Action<IToyViewModel> action);
        void OnCubbyWrapped(Cubby cubby, System.Action<ICubbyViewModel> action);
        IToyViewModel WaitForToyToBeWrapped(Toy toy);
        ICubbyViewModel WaitForCubbyToBeWrapped(Cubby cubby);

        /// <summary>
        /// Requests a graphics update either for everything or for an arbitrary set of objects.
        /// </summary>
        void RequestGraphicsUpdateForAllObjects();
        void RequestGraphicsUpdateForObjects(IEnumerable<object> objectsToUpdate);

        IPlayToysManager PlayToysManager { get; }
        GARSALIA.GraphicsPanes.IGraphicsPaneMgr GraphicsPaneMgr { get; }
        ICadHelper CadHelper { get; }
        /// <summary>
        /// Releasing and obtaining the file lock are separate calls, so callers pair them
        /// themselves.
        /// </summary>
        void ReleaseFileLock();
        void ObtainFileLock();

        Task AddDefaultInstrument();

        IClipboardBucket ClipboardBucket { get; }
        /// <summary>
        /// A settable count of requested sweeps.
        /// </summary>
        int NumberOfRequestedSweeps { get; set; }
        ICommandLogger CommandLogger { get; }
        bool IsManaged(ICubbyViewModel cvm);

        List<IMeasurementTarget> GetMeasurableFeatures();

        /// <summary>
        /// Attaches an extra undo/redo runner and returns an IRunnerCleaner for emptying or
        /// wrapping its commands afterwards.
        /// </summary>
        IRunnerCleaner AddRunner(IUndoRedoCommandRunner runner);
    }
}
