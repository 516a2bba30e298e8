/*
 * Snapshots CAD models by binary serialization before face edits and rolls them back on undo.
 * SaveRestoreCADStateBase keeps one stream per model in _savedCadModelState. EditCadCommandBase
 * walks the selected faces and snapshots each distinct model that owns one of them.
 * DeleteCadFacesCommand snapshots those models, then removes the faces through CadHelper. Undo
 * deserializes every snapshot, swaps its data into the live model object and asks graphics to
 * rebuild the CAD view models that use a restored model; after graphics has caught up, it disposes
 * the streams and the deserialized objects and empties the snapshot map.
 */
namespace UI.BusinessLogic.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Threading.Tasks;
    using Base;
    using Interfaces.Commands.Base;
    using Interfaces.Data;
    using Interfaces.Graphics;
    using Interfaces.Prompting;
    using Localization;
    using GARSALIA.Core;
    using GARSALIA.Data.Framework;
    using GARSALIA.Data.Metrology;
    using GARSALIA.CAD;
    using GARSALIA.Logging;
    using Prompting;
    using Injection;
    using UI.BusinessLogic.Base;
    using Strings = UI.Localization.Strings;


    /// <summary>
    /// Base for commands that roll CAD models back to a serialized snapshot; SaveCADState fills the
    /// shared map and RestoreCADStateAllModels consumes and clears it.
    /// </summary>
    public abstract class SaveRestoreCADStateBase : CommandBase
    {
        /// <summary>
        /// Keyed by the live model object, so a restore puts data back into the same instance that
        /// toys and graph nodes already reference; each stream is left at position 0 after saving.
        /// </summary>
        protected Dictionary<CADModel, MemoryStream> _savedCadModelState = new Dictionary<CADModel, MemoryStream>();

        public SaveRestoreCADStateBase(IFacade facade)
            : base(facade)
        {
        }

        /// <summary>
        /// Only the first snapshot of a model is kept, because a repeat call for the same model is
        /// ignored, so the stored state is the one from before the earliest edit. Null models are
        /// skipped. A serialization failure is logged and leaves that model without a snapshot,
        /// which a later restore then cannot roll back.
        /// </summary>
        protected void SaveCADState(CADModel cadModel)
        {
            try
            {
                if (cadModel != null && _savedCadModelState.ContainsKey(cadModel) == false)
                {
                    var sw = Stopwatch.StartNew();
                    var stream = new MemoryStream();
                    var bf = new BinaryFormatter();
                    bf.Serialize(stream, cadModel);
                    // Rewound so that Deserialize in the restore reads from the first byte.
                    stream.Seek(0, SeekOrigin.Begin);

                    _savedCadModelState[cadModel] = stream;
                    logger.Trace($"serialized model, {cadModel.FileName} (used {stream.Length} bytes) in {sw.Elapsed.TotalMilliseconds} ms");
                }
            }
            catch (Exception ex)
            {
                logger.Error("exception in SaveCADState(), " + ex.Message);
            }
        }

        /// <summary>
        /// Runs in phases, so no live model is touched until every snapshot has deserialized: first
        /// deserialize all, then swap each into its original, then collect the affected view
        /// models, rebuild their graphics and dispose. Any exception is logged and swallowed, so
        /// callers never see it.
        /// </summary>
        protected void RestoreCADStateAllModels()
        {
            try
            {
                var sw = Stopwatch.StartNew();
                var deserModelForRestore = new Dictionary<CADModel, CADModel>();
                foreach (var kvp in _savedCadModelState)
                {
                    var origModel = kvp.Key;
                    var stream = kvp.Value;

                    var bf = new BinaryFormatter();
                    var modelToRestore = bf.Deserialize(stream) as CADModel;

                    // A null result stops the restore before any swap, and the live models and the
                    // saved streams are left as they are.
                    if (modelToRestore == null)
                    {
                        logger.Error("failed to de-serialize saved CAD model");
                        return;
                    }

                    deserModelForRestore[origModel] = modelToRestore;
                }
                logger.Trace($"de-serialized {_savedCadModelState.Count} models in {sw.Elapsed.TotalMilliseconds} ms");

                // we swap data instead of doing a straight restore _and_ keep the original model
                // from which we deserialized, b/c currently the graphnode holds a reference to the cadmodel
                // but doesn't know how to swap the model when we restore one of them (when that CADModel object
                // might be held in multiple nodes). we might be able to fix that, but this approach works as well
                // and provides extra data.
                foreach (var kvp in deserModelForRestore)
                {
                    var origModel = kvp.Key;
                    var deserModel = kvp.Value;

                    // swap data from deserModel into origModel
                    origModel.SwapData(deserModel);
                }

                sw = Stopwatch.StartNew();

                // Holds only the view models whose toy points at one of the restored models; these
                // are the ones whose graphics must be removed and rebuilt.
                var modifiedVms = new List<ViewModels.Toys.CadToyViewModel>();
                var cadToyVms = this.Facade?.AllToyViewModelsOfType<ViewModels.Toys.CadToyViewModel>();
                if (cadToyVms != null)
                {
                    foreach (var cadToyVm in cadToyVms)
                    {
                        var cadToy = cadToyVm.GetToy() as CADToy;
                        if (cadToy != null)
                        {
                            var origModel = cadToy.Model;
                            if (origModel != null)
                            {
                                CADModel deserModel = null;
                                // The lookup is by the original object, which keeps its identity
                                // through SwapData and so still matches the toy's Model reference.
                                if (deserModelForRestore.TryGetValue(origModel, out deserModel) && deserModel != null)
                                {
                                    modifiedVms.Add(cadToyVm);
                                    ((Building)Building)?.OnThingChangedAutoCancel(cadToy);
                                }
                            }
                            else
                            {
                                logger.Warn("CADToy does not have valid CADModel ref");
                            }
                        }
                        else
                        {
                            logger.Warn("CadToyViewModel does not have a valid CADToy");
                        }
                    }
                }

                logger.Trace($"updated {modifiedVms.Count} VMs with new models in {sw.Elapsed.TotalMilliseconds} ms");
                RequestDirtSweep();

                _gfxPaneMgr?.RemoveAndUpdateGraphicsForObjects(modifiedVms);
                _gfxPaneMgr?.WaitForQueueToCatchUp();

                // now that the gfx has removed/updated its stashed CADModel data, it's safe to dispose of the ones that we restored
                logger.Trace($"submitted {modifiedVms.Count} VMs to graphics for remove/update");

                // dispose of memory streams
                foreach (var kvp in _savedCadModelState)
                {
                    var origModel = kvp.Key;
                    var stream = kvp.Value;
                    stream?.Dispose();

                    // since we take the data out of the deserModel above, only restoring its original
                    // state, the stream we have is now free to be dumped
                }

                // remove them from the dictionary
                _savedCadModelState = new Dictionary<CADModel, MemoryStream>();

                // now dispose of the model data that was restored
                foreach (var kvp in deserModelForRestore)
                {
                    var origModel = kvp.Key;
                    var deserModel = kvp.Value;
                    // These objects only carried the snapshot data into the originals and are not
                    // referenced by any toy, so they are disposed last.
                    deserModel?.Dispose();
                }
            }
            catch (Exception ex)
            {
                logger.Error("exception in RestoreCADState(), " + ex.Message);
            }
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SaveRestoreCADStateBase");
    }

    /// <summary>
    /// Adds the list of faces being edited and a helper that snapshots each model owning at least
    /// one of them.
    /// </summary>
    public abstract class EditCadCommandBase : SaveRestoreCADStateBase
    {
        protected List<GARSALIA.GraphicsPanes.SelectedObCADModelInfo> _facesToEdit;

        public EditCadCommandBase(IFacade facade, IEnumerable<GARSALIA.GraphicsPanes.SelectedObCADModelInfo> facesToEdit)
            : base(facade)
        {
            // Copied to a list at construction, so later changes to the caller's sequence do not
            // affect the command; a null sequence makes ToList throw here.
            _facesToEdit = facesToEdit.ToList();
        }

        protected void SaveCADStateForModelsWithEditedFaces()
        {
            try
            {
                // Records the models already handled, so a model with many selected faces is
                // serialized once.
                var modelsFound = new HashSet<CADModel>();

                foreach (var info in _facesToEdit)
                {
                    // Any break in this chain yields null: an object that does not expose a toy, a
                    // toy that is not a CADToy, or a toy with no model. That entry then only
                    // produces a warning.
                    var cadToy = (info.Ob as UI.Interfaces.Data.IExposeToy)?.GetToy() as GARSALIA.Data.Metrology.CADToy;
                    var cadModel = cadToy?.Model;
                    if (cadModel != null)
                    {
                        if (modelsFound.Contains(cadModel) == false)
                        {
                            SaveCADState(cadModel);
                            modelsFound.Add(cadModel);
                        }
                    }
                    else
                    {
                        logger.Warn("entry in faces to edit list has an invalid object reference");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("exception in SaveCADStateForModelsWithEditedFaces(), " + ex.Message);
            }
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("EditCadCommandBase");
    }

    /// <summary>
    /// Removes the selected CAD faces; Undo puts back every model that was snapshotted.
    /// </summary>
    public class DeleteCadFacesCommand : EditCadCommandBase
    {
        public DeleteCadFacesCommand(IFacade facade, IEnumerable<GARSALIA.GraphicsPanes.SelectedObCADModelInfo> faces)
            : base(facade, faces)
        {
        }

        /// <summary>
        /// Sets LastResult to false when the list is empty, or when no entry is a face. If at least
        /// one entry is a face, the whole list goes to ModifyFaces; for example, one edge plus one
        /// face passes the check. Exceptions from the snapshot or the removal are logged, not
        /// rethrown.
        /// </summary>
        public override async Task Do()
        {
            if (_facesToEdit == null || _facesToEdit.Any() == false)
            {
                LastResult = false;
                return;
            }

            // a delete causes a number of ids to move between graph nodes,
            //  so we need to remove all selections up front
            this.Facade.SelectionManager.ClearComponentSelection(true);

            if (_facesToEdit.All(info => info.SubEntity.Entity.TypeOfEntity != CADModelEntity.EntityType.Face))
            {
                LastResult = false;
                return;
            }

            try
            {
                // archive models with edited faces, so we can roll-back easily
                SaveCADStateForModelsWithEditedFaces();

                var sw = Stopwatch.StartNew();
                // This runs after SaveCADStateForModelsWithEditedFaces; with the order reversed,
                // the snapshots would hold the already trimmed models.
                CadHelper.ModifyFaces(_facesToEdit, CadFaceOperation.Remove);
                logger.Trace($"deleted {_facesToEdit.Count} faces in {sw.Elapsed.TotalMilliseconds} ms");
            }
            catch (Exception ex)
            {
                logger.Error("exception in Do(), " + ex.Message);
            }
        }

        /// <summary>
        /// The restore clears the snapshots, so a second Undo without a new Do finds nothing to
        /// restore.
        /// </summary>
        public override async Task Undo()
        {
            RestoreCADStateAllModels();
        }

        /// <summary>
        /// The setter is empty, so the description is always the localized string.
        /// </summary>
        public override string Description { get => Strings.Remove_Faces; set { } }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DeleteCadFacesCommand");
    }
}
