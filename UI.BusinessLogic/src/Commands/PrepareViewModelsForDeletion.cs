/*
 * Runs nested commands before cubbies and toys are deleted, detaching them from the rest of the
 * session. These cover measurement targets, projection settings, the working frame, color bar
 * overlays, temporary CAD markers, datum labels, connected instruments and referenced projection
 * planes. Do runs them in that order and keeps most of them in fields. Undo undoes those fields in
 * reverse order and skips any that are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class PrepareViewModelsForDeletion : CommandBase
    {
        /// <summary>
        /// Each field holds the command returned by DoNestedCommand, so Undo can reach it later.
        /// </summary>
        DeletingMeasurementTargetVm _deletingFromMeasurementList;
        DeletingPlaneFromProjectionSettings _deletingPlaneFromProjectionSettings;
        WorkingFrameWasDeletedCommand _workingFrameWasDeletedCommand;
        DeletingColorBarOverlayCommand _deletingFromColorBarOverlayCommand;
        DeletingItemWithCadMarkerCommand _deletingItemWithCADMarker;
        DeletingConnectedInstrumentsCommand _deletingConnectedInstrumentsCommand;

        public override string Description { get; set; } = Strings.Prepare_for_Deletion;

        public PrepareViewModelsForDeletion(IFacade facade,
            HashSet<Cubby> cubbiesToDelete,
            HashSet<Toy> toysToDelete) : base(facade)
        {
            CubbiesToDelete = cubbiesToDelete;
            ToysToDelete = toysToDelete;
        }

        public HashSet<Cubby> CubbiesToDelete { get; set; }
        public HashSet<Toy> ToysToDelete { get; set; }

        public override async Task Do()
        {
            // With no cubbies, Do stops here even when toys were given.
            if (CubbiesToDelete == null || !CubbiesToDelete.Any())
            {
                return;
            }

            // Toys without a view model are left out, so the CAD marker and connected instrument
            // steps only see toys that have one.
            var toyVmsToDelete = ToysToDelete.Select(t => t.GetViewModel(Facade)).Where(t => t != null).ToList();

            _deletingFromMeasurementList = await DoNestedCommand(new DeletingMeasurementTargetVm(Facade, ToysToDelete));
            _deletingPlaneFromProjectionSettings = await DoNestedCommand(new DeletingPlaneFromProjectionSettings(Facade, CubbiesToDelete.ToList()));
            _workingFrameWasDeletedCommand = await DoNestedCommand(new WorkingFrameWasDeletedCommand(Facade, ToysToDelete));
            _deletingFromColorBarOverlayCommand = await DoNestedCommand(new DeletingColorBarOverlayCommand(Facade, ToysToDelete));
            // The CAD marker step runs only while prompting is active.
            if (Facade.PromptingManager.PromptingActive)
            {
                _deletingItemWithCADMarker = await DoNestedCommand(new DeletingItemWithCadMarkerCommand(Facade, toyVmsToDelete));
            }
            // This command and the projection plane check below are not kept in fields, so Undo
            // does not undo them.
            await DoNestedCommand(new RemovingDatumsReferencedGeoms(Facade, CubbiesToDelete.ToList(), ToysToDelete.ToList()));
            _deletingConnectedInstrumentsCommand = await DoNestedCommand(new DeletingConnectedInstrumentsCommand(Facade, toyVmsToDelete));
            await DoNestedCommand(new DeletingReferencedProjectionPlane(Facade, ToysToDelete.ToList()));

            // When any plane is deleted, the primary instrument's measurement controller updates
            // its projection plane proximity capability; without a primary HUD model the call is
            // skipped.
            if (ToysToDelete.Any(t => t is PlaneToy))
            {
                Facade.InstManager.PrimaryHudModel?.MeasurementController.UpdateProjectionPlaneProximityCapability();
            }

        }

        /// <summary>
        /// Undoes the kept commands in the reverse order of Do.
        /// </summary>
        public override async Task Undo()
        {
            if (_deletingConnectedInstrumentsCommand != null)
            {
                await _deletingConnectedInstrumentsCommand.Undo();
            }
            if (_deletingItemWithCADMarker != null)
            {
                await _deletingItemWithCADMarker.Undo();
            }
            if (_deletingFromColorBarOverlayCommand != null)
            {
                await _deletingFromColorBarOverlayCommand.Undo();
            }
            if (_workingFrameWasDeletedCommand != null)
            {
                await _workingFrameWasDeletedCommand.Undo();
            }
            if (_deletingPlaneFromProjectionSettings != null)
            {
                await _deletingPlaneFromProjectionSettings.Undo();
            }
            if (_deletingFromMeasurementList != null)
            {
                await _deletingFromMeasurementList.Undo();
            }
        }
    }
}
