/*
 * Reverses selected CAD faces as an undoable edit. Do clears the component selection, then stops
 * with a false result if the list is empty or contains no face entities. Otherwise it saves the
 * CAD state of the models with edited faces and reverses the faces through CadHelper. Undo
 * restores the saved state for all models.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using GARSALIA.Logging;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ReverseCadFaces : EditCadCommandBase
    {
        public override string Description { get; set; } = Strings.Reverse_Faces;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(ReverseCadFaces));
        
        public ReverseCadFaces(Interfaces.Data.IFacade facade, IEnumerable<SelectedObCADModelInfo> faces)
            : base(facade, faces)
        {

        }

        public override async Task Undo()
        {
            RestoreCADStateAllModels();
        }

        public override async Task Do()
        {
            if (!_facesToEdit.HasElements())
            {
                LastResult = false;
                return;
            }
            Facade.SelectionManager.ClearComponentSelection();

            // The check passes as soon as one entry is a face, and then the whole list, not only
            // the faces, goes to ModifyFaces.
            if (_facesToEdit.All(info => info.SubEntity.Entity.TypeOfEntity != CADModelEntity.EntityType.Face))
            {
                LastResult = false;
                return;
            }

            try
            {
                SaveCADStateForModelsWithEditedFaces();
                var st = Stopwatch.StartNew();
                CadHelper.ModifyFaces(_facesToEdit, Interfaces.Graphics.CadFaceOperation.Reverse);
                logger.Trace($"reversed {_facesToEdit.Count} faces in {st.Elapsed.TotalMilliseconds} ms");
            }
            catch (Exception e)
            {
                // The exception is logged but not rethrown, and LastResult is left unchanged.
                logger.Error("exception in Do(), " + e.Message);
            }
        }
    }
}
