/*
 * Keeps the imported CAD pieces of one instrument and redraws that instrument in the graphics
 * panes from a background queue. CreateInstrumentGraphics imports every model file of an
 * InstrumentModel, stores the non-null pieces and enqueues an InstPakModelUpdate. OnProcessData,
 * the processor's override for queued items, then asks the pane manager to redraw the instrument
 * unless the queue shield is up. While an import runs, a FacadeWillDie handler can stop the
 * current CAD import and wait for it. OnDelete tears down in a fixed order: dispose pieces, remove
 * pane graphics and model state, then dispose the processor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Backplane;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.GraphicsPanes;
using GARSALIA.Instruments;
using GARSALIA.Logging;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Settings;

// ReSharper disable InconsistentlySynchronizedField

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class InstrumentGraphics : GarsaliaQueueProcessor, IInstrumentGraphics
    {
        private readonly IInstrumentToyViewModel _instrument;
        /// <summary>
        /// Read through the facade on every access, so it can be null at any time and each use
        /// checks it.
        /// </summary>
        private IGraphicsPaneMgr _gfxPaneMgr => _instrument.Facade.GraphicsPaneMgr;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(InstrumentGraphics));
        private readonly GarsaliaQueueEx _instrumentGraphicUpdateQueue;
        private List<NTransform> _baseTransforms;
        private InstrumentModel _instModel;
        /// <summary>
        /// Listener of the file currently being imported; null outside CreateInstrumentGraphics.
        /// </summary>
        private ICADImportListener _cadImportListener;

        public InstrumentModel InstModel => _instModel;
        /// <summary>
        /// Replaces the model only; nothing is imported or redrawn.
        /// </summary>
        public void SetInstModel(InstrumentModel model)
        {
            _instModel = model;
        }

        /// <summary>
        /// Null until CreateInstrumentGraphics finishes and again after RemoveGraphics.
        /// </summary>
        public IList<object> InstModelPieces { get; private set; }

        public GarsaliaQueueEx GraphicQueue => _instrumentGraphicUpdateQueue;

        public InstrumentGraphics(IInstrumentToyViewModel inst, GarsaliaQueueEx evtQueue, List<NTransform> xForms, string modelKey)
            : base(evtQueue)
        {
            _instrumentGraphicUpdateQueue = evtQueue;
            // Set on the queue object itself, so the list applies to every user of evtQueue,
            // including the base processor it is also passed to.
            _instrumentGraphicUpdateQueue.LatestOnlyTypes = new List<Type>
                                                                {
                                                                    typeof(InstPakModelUpdate),
                                                                    typeof(InstPakProbeUpdate),
                                                                    typeof(InstPakScanUpdate),
                                                                    typeof(InstPakScanBufferUpdate),
                                                                };
            _instrument = inst;
            // A null list becomes empty so ReadonlyBaseTransforms can always copy it.
            _baseTransforms = xForms ?? new List<NTransform> {};
            ModelKey = modelKey;

            // Kept last: the processor may start handling items at once, so all fields must
            // already be set.
            StartProcessor(ThreadPriority.Normal, true);
        }

        public override async Task OnProcessData(List<object> data)
        {
            // The batch is dropped, not deferred, so updates queued while the shield is up never
            // cause a redraw.
            if (QueueShieldActive)
            {
                // Block all visuals input from processing.
                return;
            }

            // Item types are not inspected; any batch ends in one redraw of this instrument only.
            if (_gfxPaneMgr != null)
            {
                _gfxPaneMgr.UpdateGraphicsForObjects(_instrument.Yield(), 999);
            }
        }

        public string ModelKey { get; private set; }

        public List<NTransform> ReadonlyBaseTransforms
        {
            // ToList returns a new list, so callers cannot change the stored one, though the
            // transforms in it are shared.
            get { return _baseTransforms.ToList(); }
        }

        /// <summary>
        /// Returns the model only when its ModelId equals key; with no model set the result is null
        /// for any key.
        /// </summary>
        public InstrumentModel ValidateModelKey(string key)
        {
            if (_instModel?.ModelId == key)
            {
                return _instModel;
            }

            return null;
        }

        public async Task OnFacadeWillDieEvent(object param)
        {
            // Events for other facades are ignored.
            if (param != _instrument?.Facade)
            {
                return;
            }

            if (_cadImportListener != null)
            {
                // Clears KeepRunning, then blocks on CompletedEvent until that import ends;
                // nothing is awaited, so this runs synchronously on the caller's thread.
                _cadImportListener.KeepRunning = false;
                _cadImportListener.CompletedEvent.WaitOne();
            }
        }

        /// <summary>
        /// Does not dispose the pieces; OnDelete does that before calling here, while the list is
        /// still referenced.
        /// </summary>
        public void RemoveGraphics()
        {
            if (_gfxPaneMgr != null)
            {
                _gfxPaneMgr.RemoveGraphicsForObjects(_instrument.Yield());
            }

            InstModelPieces = null;
            _instModel = null;
        }

        public void OnDelete()
        {
            if (InstModelPieces != null)
            {
                foreach (var piece in InstModelPieces)
                {
                    ((piece as CADModel))?.Dispose();
                }
            }

            RemoveGraphics();
            // Disposing last stops the processor only after the graphics are gone.
            Dispose();
        }

        /// <summary>
        /// Imports the model's CAD pieces (stopped if the facade dies meanwhile), keeps them as
        /// InstModelPieces and queues a redraw, which draws them in the panes.
        /// </summary>
        public void CreateInstrumentGraphics(InstrumentModel model, IGraphicsPane pane)
        {
            _instModel = model;
            var pieces = new List<object>();
            // Uses the injected importer when there is one, otherwise the stub hub's importer.
            var importer = UI.BusinessLogic.ViewModels.Base.GarsaliaLightVmBase.Injector?.GetInstance<ICADImporter>() ?? GARSALIA.Data.Metrology.ProviderStubHub.CADImporter;
            // The handler is registered only for the import loop and removed when it ends; a null
            // Notifier gives a null using resource, which C# allows.
            using (UI.BusinessLogic.ViewModels.Base.GarsaliaLightVmBase.Notifier?.RegisterAppEvent(UI.Interfaces.AppProjectEvent.FacadeWillDie, OnFacadeWillDieEvent))
            {
                // A null model or one without Models imports nothing, yet an empty list is stored
                // and a redraw is still queued.
                foreach (var data in model?.Models ?? new GarsaliaThreadSafeList<InstrumentModelData>())
                {
                    _cadImportListener = new CadImportListener { FileName = data.ModelFile, KeepRunning = true };
                    // When a file has no units, the prompt callback answers with the preferred
                    // import units from CADSettings.
                    var piece = importer.ImportCADFile(data.ModelFile, false, 0, _instrument.Facade.Building.Converter.BuildingUnits, false,
                        _cadImportListener, () => new UnitlessPromptResult { Units = CADSettings.Instance.PreferredImportCADModelUnits }, out _);
                    if (piece != null)
                    {
                        pieces.Add(piece);
                    }
                }
            }
            _cadImportListener = null;
            // Assigned once after the loop, so readers never see a partly filled list.
            InstModelPieces = pieces;
            _instrumentGraphicUpdateQueue.Enqueue(new InstPakModelUpdate());
        }

        public void UpdateKinematicModel()
        {
            // Queues the same redraw message without importing again.
            _instrumentGraphicUpdateQueue.Enqueue(new InstPakModelUpdate());
        }
    }
}
