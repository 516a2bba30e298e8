/*
 * Loads the instrument add-in catalogue and tracks which instruments are connected and which one
 * drives the HUD. The static constructor starts `InnerIntialization`, which does four things: it
 * resolves the add-in and host directories, starts building the add-in store, reads
 * Instruments.xml into `AvailableManufacturers`, and restores the last selected model and
 * instrument. Each `InstrumentManager` instance reads connected instruments from its facade and
 * forwards limit, container and refresh notifications to their measurement controllers. It also
 * disconnects every connected instrument when that facade dies. `DummyInstrumentManager` keeps its
 * own static catalogue, loaded from the program folder only when an IoC container exists. The
 * string extension resolves a model id by exact id first and then by a numeric match.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.Interface;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Managers;
using UI.Interfaces.Settings.Instruments;
using UI.Localization;
using UI.Settings;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using UI.Settings.Base;
using System.Xml;
using GARSALIA.CAD;
using GARSALIA.Instruments.HostView;
using UI.Injection;

namespace UI.BusinessLogic.Managers
{
    [Export(typeof(IInstrumentManager))]
    public class InstrumentManager : ViewModelBase, IInstrumentManager
    {
        /// <summary>
        /// Subscription handle for the FacadeWillDie event; disposing it in OnDispose unsubscribes
        /// the handler.
        /// </summary>
        private readonly IDisposable _facadeWillDieToken;
        public IInstrumentCamera InstrumentCamera { get; }
        /// <summary>
        /// Holds the background initialization started by the static constructor; it stays null in
        /// unit tests, where Initialize runs the initialization itself.
        /// </summary>
        private static readonly Task _initTask = null;

        /// <summary>
        /// In unit tests the catalogue is built synchronously so it is ready before any test code
        /// uses it; otherwise it is built on the thread pool so type loading does not block, and
        /// _initTask lets Initialize wait for it.
        /// </summary>
        static InstrumentManager()
        {
            if (Globals.InUnitTest)
            {
                InnerIntialization();
                return;
            }
            _initTask = Task.Run(new Action(InnerIntialization));
        }

        public InstrumentManager(IFacade facade) : base(true, true, true, false, facade)
        {
            InstrumentCamera = new InstrumentCamera(facade);
            // FacadeWillDie is raised application-wide, so the handler checks that the dying
            // facade is this manager's own before disconnecting anything.
            _facadeWillDieToken = Notifier.RegisterAppEvent(AppProjectEvent.FacadeWillDie, async (dyingFacade) =>
            {
                if (dyingFacade!=Facade) return;
                var disconnectTasks = new List<Task>();
                // Disconnects run in parallel, one task per connected instrument, and WaitAll
                // blocks the handler until every one finishes; a Disconnect exception surfaces as
                // an AggregateException from WaitAll.
                foreach (var connectedInst in ConnectedInstruments)
                {
                    disconnectTasks.Add(Task.Run(() => { connectedInst.Disconnect(); }));
                }
                Task.WaitAll(disconnectTasks.ToArray());
            });
            Load(null);
        }

        /// <summary>
        /// Callers await this before using the static catalogue; if the background task was started
        /// it is awaited, otherwise initialization runs inline on the caller's thread.
        /// </summary>
        public static async Task Initialize()
        {
            if (_initTask != null)
            {
               await _initTask;
            }
            else
            {
                InnerIntialization();
            }
        }

        /// <summary>
        /// Must set AddInAssemblyDirectory before the add-in store is built, and must fill
        /// AvailableManufacturers before the saved selections are looked up, so the order of steps
        /// below matters.
        /// </summary>
        private static void InnerIntialization()
        {

            var entryAsmName = Assembly.GetEntryAssembly().GetName();
            var appName = entryAsmName.Name;
            var appVersion = entryAsmName.Version.ToString();

            var appDataSubFolder = appName + " (" + appVersion + ")";
            AddInAssemblyDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Nordwick", appDataSubFolder);
            
            // If the per-version folder is missing, the error is logged and add-ins are searched
            // for in the program folder instead.
            if (!Directory.Exists(AddInAssemblyDirectory))
            {
                logger.Error(AddInAssemblyDirectory + " addin directory DNE.  Defaulting to the program folder");
                AddInAssemblyDirectory = Path.GetDirectoryName(typeof(InstrumentManager).Assembly.Location);
            }

            // The assembly location is passed through UriBuilder and then unescaped, so characters
            // such as spaces come back as-is (not as %20) before the directory is taken.
            var uriBuilder = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().Location);
            HostAssemblyDirectory = Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));

            logger.Debug("Registering Host Directory (for AddIns) as " + HostAssemblyDirectory);
            logger.Debug("Registering AddIn Directory as " + AddInAssemblyDirectory);

            // The store is built without awaiting; because InitializeMAF locks and caches, any
            // later StoreAddInTokens access blocks until this build ends and then reuses its list.
            Task.Run(() => {
                return InitializeMAF();
            });
            // Fills AvailableManufacturers, which the settings lookups below search, so it must
            // run first.
            InitXmlDocument();

            // Unit tests stop here and do not touch the persisted settings profile.
            if (Globals.InUnitTest)
            {
                return;
            }

            ((InstrumentAppDefaultSettings)OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance).LastSelectedModel = AvailableManufacturers.FirstOrDefault((oem) =>
            {
                // The manufacturer is matched by Name against the stored key; FirstOrDefault
                // leaves LastSelectedModel null when no manufacturer matches.
                return oem.Name == OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.LastSelectedModelKey;
            });

            // FindAddinInfo matches ModelId exactly, so an unknown or stale key leaves
            // LastSelectedInstrument null.
            OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.LastSelectedInstrument = FindAddinInfo(OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.LastSelectedInstrumentKey);
        }



        public static string HostAssemblyDirectory { get; set; }
        public static string AddInAssemblyDirectory { get; set; }

        /// <summary>
        /// Built fresh on every access as a new list of the facade's instrument view models whose
        /// Connected flag is set, so callers can iterate it while connections change.
        /// </summary>
        public List<IInstrumentToyViewModel> ConnectedInstruments => Facade.AllToyViewModels.OfType<IInstrumentToyViewModel>().Where(vm => vm.Connected).ToList();

        private IInstrumentToyViewModel _hudModel;
        /// <summary>
        /// Keeps the LiveInstrument.PrimaryHudModel flag on the selected instrument only. The
        /// setter clears the previous one's flag and sets the new one's, then refreshes the new
        /// one's tooling manager and publishes BecomeHudModel. When the value has a live
        /// instrument, the cast requires it to be an InstrumentToyViewModel.
        /// </summary>
        public IInstrumentToyViewModel PrimaryHudModel
        {
            get => _hudModel;
            set
            {
                // Reassigning the same model returns here, so no event or property change is
                // raised.
                if (value == _hudModel)
                    return;
                if (_hudModel?.LiveInstrument != null)
                    _hudModel.LiveInstrument.PrimaryHudModel = false;
                _hudModel = value;
                if (value?.LiveInstrument != null)
                {
                    value.LiveInstrument.PrimaryHudModel = true;
                    Facade.RequestRefresh(((InstrumentToyViewModel)value).LiveInstrumentVM.ToolingManager);
                }
                // Published even for null, so subscribers also learn when no instrument holds the
                // HUD.
                Facade.EventAggregator.GetEvent<BecomeHudModel>().Publish(value);
                RaisePropertyChanged(nameof(PrimaryHudModel));
            }
        }

        /// <summary>
        /// Makes sure the add-in store exists, then flattens every manufacturer's add-in info into
        /// one new list, in manufacturer order.
        /// </summary>
        public static List<IInstrumentAddInInfo> GetAllAddinInfo()
        {
            InitializeMAF();
            var addInInfos = new List<IInstrumentAddInInfo>();

            foreach (var oem in AvailableManufacturers)
            {
                addInInfos.AddRange(oem.AvailableAddinInfo);
            }

            return addInInfos;
        }

        /// <summary>
        /// Returns null when the list file is missing. Otherwise the file is imported into the
        /// shared InstrumentModelFileParser, the entry is taken by ListFileId, and its CAD-to-base
        /// transforms are computed by the kinematic wrapper and stored on the model. Import errors
        /// are logged inside ImportInstrumentModels and the lookup still runs.
        /// </summary>
        public static InstrumentModel GetLocalModelData(IInstrumentAddInInfo addInInfo)
        {
            var path = Path.Combine(ModelingDirectory, addInInfo.ListFile);
            InstrumentModel mod = null;
            if (!File.Exists(path)) return mod;

            ImportInstrumentModels(path);

            mod = InstrumentModelFileParser.Model[addInInfo.ListFileId];

            var kinWrapper = new InstrumentModelKinematicWrapper(mod);
            kinWrapper.UpdateModelTransforms();

            mod.CadGroupToBase = new GarsaliaThreadSafeList<NTransform>(kinWrapper.GetCADToBaseTransforms());
            return mod;
        }
        
        public static string ModelingDirectory => InstrumentModelFileParser.ModelingDirectory;
        public static List<IInstrumentOem> AvailableManufacturers { get; }= new List<IInstrumentOem>();

        /// <summary>
        /// Cached add-in store; null until the first InitializeMAF call, then shared by every
        /// caller.
        /// </summary>
        private static List<AddInInfo> _addInTokens = null;
        /// <summary>
        /// Every get goes through InitializeMAF, so the first access builds the store and later
        /// ones return the cached list.
        /// </summary>
        public static List<AddInInfo> StoreAddInTokens
        {
            get
            {
                return InitializeMAF();
            }
        } 
        /// <summary>
        /// Guards the lazy creation in InitializeMAF so that the background task and the getters
        /// build the store only once.
        /// </summary>
        private static readonly object _locker = new object();

        private static List<AddInInfo> InitializeMAF()
        {
             lock (_locker)
                return _addInTokens ?? (_addInTokens = HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(AddInAssemblyDirectory));
        }

        /// <summary>
        /// Exact ModelId match across all manufacturers; returns null when nothing matches or the
        /// catalogue is not loaded yet.
        /// </summary>
        public static IInstrumentAddInInfo FindAddinInfo(string modelId)
        {
            return AvailableManufacturers.SelectMany((a) => a.AvailableAddinInfo).FirstOrDefault(a => a.ModelId == modelId);
        }

        /// <summary>
        /// Ids containing "Axis" are used unchanged; other ids are reduced to their digits, so
        /// "XR-350 Pro" becomes "350". The first add-in whose ListFileId equals that string wins.
        /// Failing that, the first add-in, in manufacturer order, whose ModelId contains it is
        /// returned. An id with no digits gives an empty string and returns null.
        /// </summary>
        public static IInstrumentAddInInfo FindAddInInfoByNumericModel(string modelID)
        {
            InitializeMAF();
            string modelStr = modelID;
            if (!modelID.Contains("Axis"))
            {
                modelStr = new string(modelID.Where(c => char.IsDigit(c)).ToArray());
            }
            IInstrumentAddInInfo model = null;
            if (!string.IsNullOrEmpty(modelStr))
            {
                model = AvailableManufacturers.SelectMany((a) => a.AvailableAddinInfo).FirstOrDefault(a => a.ListFileId == modelStr);
                if (model == null)
                {
                    foreach (var man in AvailableManufacturers)
                    {
                        var mod = man.AvailableAddinInfo.FirstOrDefault((a) => a.ModelId.Contains(modelStr));
                        if (mod != null)
                        {
                            model = mod;
                            break;
                        }
                    }
                }
            }
            return model;
        }


        /// <summary>
        /// Static field initializers run before the static constructor body, so the logger is
        /// already set when InnerIntialization runs from it.
        /// </summary>
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InstrumentManager");




        /// <summary>
        /// Imports the list file into the parser's shared Model. Then, for every NBX model data
        /// entry across all keys whose file ends in .NBX (case-insensitive), it loads the mesh and
        /// stores it. Any exception is logged and false is returned, leaving meshes assigned so far
        /// in place.
        /// </summary>
        private static bool ImportInstrumentModels(string path)
        {
            var ret = true;
            try
            {
                InstrumentModelFileParser.ImportLstFile(path);
                var nbxConverter = new CADNbxConverter();

                foreach (var key in InstrumentModelFileParser.Model.Keys)
                    foreach (var model in InstrumentModelFileParser.Model[key].Models)
                        if (model is NbxInstrumentModelData modelNbx)
                        {
                            var extension = Path.GetExtension(model.ModelFile);
                            if (extension == null || extension.ToUpper() != ".NBX")
                                continue;
                            var nbxFile = model.ModelFile;
                            // MeshData is replaced only when the NBX import succeeds; otherwise
                            // the entry keeps its previous mesh.
                            if (nbxConverter.ImportNBXFile(nbxFile))
                            {
                                IList<NMesh> NNBXData = new List<NMesh>();
                                nbxConverter.GenerateNMesh(ref NNBXData);
                                modelNbx.MeshData = NNBXData;
                            }
                        }
            }
            catch (Exception e)
            {
                logger.Error("Import Instrument Model Failure: ", e);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Each child of the root is a manufacturer with Name and Logo attributes, and each
        /// grandchild is an add-in identified by its Name attribute. Every child of an add-in node
        /// becomes a separate add-in info entry sharing that add-in's token lookup. A missing
        /// attribute makes the indexer return null, so InnerText throws.
        /// </summary>
        private static void InitXmlDocument()
        {
            using (new TimeObserver("Reading Instruments.xml"))
            {
                var xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(ModelingDirectory + "\\Instruments.xml");
                foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
                {
                    var oem = new InstrumentOEM();
                    oem?.Init(node.Attributes["Name"].InnerText, node.Attributes["Logo"].InnerText);

                    foreach (XmlNode addInNode in node.ChildNodes)
                        foreach (XmlNode childNode in addInNode.ChildNodes)
                        {
                            var name = addInNode.Attributes["Name"].InnerText;
                            var addinInfo = new InstrumentAddInInfo();
                            // The token lookup is a deferred delegate, so reading the XML does not
                            // wait for the store being built on the background task; the store is
                            // resolved only when the delegate is first called.
                            addinInfo.Init(oem, () => StoreAddInTokens.FirstOrDefault(t => t.FullName == name), childNode, ModelingDirectory);
                            oem?.AvailableAddinInfo.Add(addinInfo);
                        }

                    AvailableManufacturers.Add(oem);
                }
            }
        }
        #region IInstrumentManager
        /// <summary>
        /// Forwards the changed target to each currently connected instrument's measurement
        /// controller.
        /// </summary>
        public void OnMeasurementLimitChanged(IMeasurementTarget tgt)
        {
            foreach (var instr in ConnectedInstruments)
            {
                instr.MeasurementController.OnMeasurementLimitChanged(tgt);
            }
        }

        public void OnContainerContentsChanged(IEnumerable<Thing> parents)
        {
            // Duplicates and non-Toy items are dropped, and the list is materialized once so every
            // controller receives the same list.
            var toys = parents.Distinct().Where(p => p is Toy).Cast<Toy>().ToList();
            foreach (var instr in ConnectedInstruments)
            {
                instr.MeasurementController.OnContainerContentsChanged(toys);
            }
        }
        #endregion

        /// <summary>
        /// After the base refresh, each connected instrument's measurement target view model is
        /// queued for refresh on the facade.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            foreach (var instr in ConnectedInstruments)
            {
                Facade.RequestRefresh(instr.MeasurementController.MeasurementTargetViewModel);
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _facadeWillDieToken?.Dispose();
        }
    }

    /// <summary>
    /// Offers the same catalogue lookups as InstrumentManager but keeps its own static state, loads
    /// add-ins from the program folder, and builds nothing unless an IoC container is present.
    /// </summary>
    public class DummyInstrumentManager : RefreshableVmBase, IInstrumentManager
    {
        private readonly IFacade _facade;
        public string HostAssemblyDirectory { get; }
        public string AddInAssemblyDirectory { get; }
        /// <summary>
        /// Set on the first call to Initialize, so later calls return before taking the lock.
        /// </summary>
        static bool _initialized = false;
        static readonly List<IInstrumentOem> _manus = new List<IInstrumentOem>();
        static List<AddInInfo> _addTokens = null;
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DummyInstrumentManager");
        private IInstrumentToyViewModel _hudModel;

        /// <summary>
        /// Without an IoC container nothing is loaded here; the AvailableManufacturers getter calls
        /// Initialize again later while the list is empty.
        /// </summary>
        static DummyInstrumentManager()
        {
            if (IoC.Current == null) return;
            Initialize();
        }

        /// <summary>
        /// Uses the folder of the assembly containing InstrumentManager, falling back to the
        /// current directory. It builds the add-in store there and then reads the XML catalogue
        /// under a lock on the manufacturer list.
        /// </summary>
        private static void Initialize()
        {
            if (_initialized)
                return;
            lock (_manus)
            {
                _initialized = true;
                var dir = Path.GetDirectoryName(typeof(InstrumentManager).Assembly.Location);
                if (!Directory.Exists(dir))
                    dir = Environment.CurrentDirectory;
                _addTokens = HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(dir);

                // Must follow the store creation, because InitXmlDocument looks up tokens in
                // _addTokens immediately.
                InitXmlDocument();
            }
        }

        public DummyInstrumentManager(IFacade facade)
        {
            _facade = facade;
            InstrumentCamera = new InstrumentCamera(facade);
        }

        public IInstrumentCamera InstrumentCamera { get; }

        public IInstrumentToyViewModel PrimaryHudModel
        {
            get => _hudModel;
            set
            {
                if (value == _hudModel)
                    return;
                if (_hudModel?.LiveInstrument != null)
                    _hudModel.LiveInstrument.PrimaryHudModel = false;
                _hudModel = value;
                if (value?.LiveInstrument != null)
                {
                    value.LiveInstrument.PrimaryHudModel = true;
                    _facade.RequestRefresh(((InstrumentToyViewModel)value).LiveInstrumentVM.ToolingManager);
                }
                _facade.EventAggregator.GetEvent<BecomeHudModel>().Publish(value);
                RaisePropertyChanged(nameof(PrimaryHudModel));
            }
        }

        /// <summary>
        /// Returns an empty list when there is no facade, and null when the facade has no toy view
        /// model collection.
        /// </summary>
        public List<IInstrumentToyViewModel> ConnectedInstruments
        {
            get
            {
                if (_facade!=null)
                    return _facade.AllToyViewModels?.OfType<IInstrumentToyViewModel>().Where(vm => vm.Connected).ToList();
                return new List<IInstrumentToyViewModel>();
            }
        }

        public void OnContainerContentsChanged(IEnumerable<Thing> parents)
        {
            
        }

        public void OnMeasurementLimitChanged(IMeasurementTarget tgt)
        {
            
        }

        public string ModelingDirectory => InstrumentModelFileParser.ModelingDirectory;
        
        /// <summary>
        /// While the list is empty, each access calls Initialize before returning the shared static
        /// list.
        /// </summary>
        public List<IInstrumentOem> AvailableManufacturers
        {
            get
            {
                if (!_manus.Any())
                {
                    Initialize();
                }
                return _manus;
            }
        }

        /// <summary>
        /// Null until Initialize has built the store.
        /// </summary>
        public List<AddInInfo> StoreAddInTokens => _addTokens;

        public IInstrumentAddInInfo FindAddinInfo(string modelId)
        {
            return AvailableManufacturers.SelectMany((a) => a.AvailableAddinInfo).FirstOrDefault(a => a.ModelId == modelId);
        }

        public List<IInstrumentAddInInfo> GetAllAddinInfo()
        {
            var addInInfos = new List<IInstrumentAddInInfo>();

            foreach (var oem in AvailableManufacturers)
            {
                addInInfos.AddRange(oem.AvailableAddinInfo);
            }

            return addInInfos;
        }

        /// <summary>
        /// Loads the named list file from the modeling directory. An empty or null modelID takes
        /// the first entry of the parser's Model, otherwise the entry with that key; a missing file
        /// returns null.
        /// </summary>
        public InstrumentModel GetLocalModelData(string modelFileName, string modelID)
        {
            var path = Path.Combine(ModelingDirectory, modelFileName);
            InstrumentModel mod = null;
            if (File.Exists(path))
            {
                ImportInstrumentModels(path);

                if (string.IsNullOrEmpty(modelID))
                {
                    mod = InstrumentModelFileParser.Model.First().Value;
                }
                else
                {
                    mod = InstrumentModelFileParser.Model[modelID];
                }

                var kinWrapper = new InstrumentModelKinematicWrapper(mod);
                kinWrapper.UpdateModelTransforms();

                mod.CadGroupToBase = new GarsaliaThreadSafeList<NTransform>(kinWrapper.GetCADToBaseTransforms());
            }
            return mod;
        }

        /// <summary>
        /// Same import as InstrumentManager's: parses the list file, then loads meshes for every
        /// NBX entry with an .NBX extension. Failures are logged and reported as false.
        /// </summary>
        private bool ImportInstrumentModels(string path)
        {
            var ret = true;
            try
            {
                InstrumentModelFileParser.ImportLstFile(path);
                var nbxConverter = new CADNbxConverter();

                foreach (var key in InstrumentModelFileParser.Model.Keys)
                    foreach (var model in InstrumentModelFileParser.Model[key].Models)
                        if (model is NbxInstrumentModelData modelNbx)
                        {
                            var extension = Path.GetExtension(model.ModelFile);
                            if (extension == null || extension.ToUpper() != ".NBX")
                                continue;
                            var nbxFile = model.ModelFile;
                            if (nbxConverter.ImportNBXFile(nbxFile))
                            {
                                IList<NMesh> NNBXData = new List<NMesh>();
                                nbxConverter.GenerateNMesh(ref NNBXData);
                                modelNbx.MeshData = NNBXData;
                            }
                        }
            }
            catch (Exception e)
            {
                logger.Error("Import Instrument Model Failure: ", e);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Manufacturers come from the IoC container rather than being constructed directly. Tokens
        /// are looked up eagerly, so each delegate returns the token found when the XML was read;
        /// _addTokens must already be set.
        /// </summary>
        private static void InitXmlDocument()
        {
            if (IoC.Current == null)
                return;
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(InstrumentModelFileParser.ModelingDirectory + "\\Instruments.xml");
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                var oem = IoC.Current?.Container.GetInstance<IInstrumentOem>();
                oem?.Init(node.Attributes["Name"].InnerText, node.Attributes["Logo"].InnerText);

                foreach (XmlNode addInNode in node.ChildNodes)
                    foreach (XmlNode childNode in addInNode.ChildNodes)
                    {
                        var toke = _addTokens.FirstOrDefault(t => t.FullName == addInNode.Attributes["Name"].InnerText);
                        var addinInfo = new InstrumentAddInInfo();
                        addinInfo.Init(oem, () => toke, childNode, InstrumentModelFileParser.ModelingDirectory);
                        oem?.AvailableAddinInfo.Add(addinInfo);
                    }

                _manus.Add(oem);
            }
        }
    }

    public static class InstrumentExtensionMethods
    {
        /// <summary>
        /// Tries the exact ModelId match first and falls back to the numeric match, both against
        /// InstrumentManager's static catalogue.
        /// </summary>
        public static IInstrumentAddInInfo GetAddInInfo(this string modelID)
        {
            var ret = InstrumentManager.FindAddinInfo(modelID);
            if (ret ==null)
            {
                ret = InstrumentManager.FindAddInInfoByNumericModel(modelID);
            }
            return ret;
        }
    }
}
