/*
 * Removes a construction's projection plane, or, if it has no single input plane, reapplies the
 * projection settings through the instrument's measurement controller. Do takes exactly one of the
 * two paths and keeps the nested command it created. Undo and Redo replay whichever command
 * exists. The nested commands are run through their own Do rather than DoNestedCommand.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class RemoveProjectionPlaneUsingInstrumentCommand : CommandBase
    {
        public override string Description { get; set; } = Strings.Set_Projection_Plane;

        /// <summary>
        /// At most one of these is set by a given Do; both stay null if neither path acts.
        /// </summary>
        private DeleteCommand _deletePlane;
        private SetProjectionModeSettingsCommand _setProjectionSettings;
        private Construction Construction { get; }
        private Instrument Instrument { get; }

        public RemoveProjectionPlaneUsingInstrumentCommand(IFacade facade,
            Construction construction, Instrument instrument) : base(facade)
        {
            Construction = construction;
            Instrument = instrument;
        }

        public override async Task Do()
        {
            // A null Construction also leads to the instrument path.
            var tup = Construction?.GetSingleInputPlane();
            if (tup != null)
            {
                // Yield wraps the single cubby into the sequence that DeleteCommand takes.
                _deletePlane = new DeleteCommand(this.Facade, tup.cubby.Yield());
                await _deletePlane.Do();
                logger.Info("Removed projection plane for current feature!");
            }
            else
            {
                // If the view model is not an IInstrumentToyViewModel or has no measurement
                // controller, nothing happens, and Undo and Redo become no-ops.
                var instrumentVm = this.Instrument.GetViewModel(this.Facade) as IInstrumentToyViewModel;
                var measurementController = instrumentVm?.MeasurementController;
                if (measurementController != null)
                {
                    // The mode currently selected in the projection plane selector is passed back
                    // together with the same settings object, with null as the second argument.
                    var mode = this.Facade.ProjectionPlaneSelector.DataContext.ProjectionSettings
                        .SelectedProjectionMode;
                    _setProjectionSettings = new SetProjectionModeSettingsCommand(this.Facade, mode,
                        null, this.Facade.ProjectionPlaneSelector.DataContext.ProjectionSettings);
                    await _setProjectionSettings.Do();                    
                    // The sound cue plays only in Do; Redo does not repeat it.
                    instrumentVm.SoundManager.OnInstrumentRemovedLastProjectionPlane();
                }
            }
        }

        public override async Task Undo()
        {
            if (_deletePlane != null)
                await _deletePlane.Undo();
            if (_setProjectionSettings != null)
                await _setProjectionSettings.Undo();
        }
        
        public override async Task Redo()
        {
            if (_deletePlane != null)
                await _deletePlane.Redo();
            if (_setProjectionSettings != null)
                await _setProjectionSettings.Redo();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _deletePlane?.Dispose();
            _setProjectionSettings?.Dispose();
        }
        
        /// <summary>
        /// One static logger is shared by all instances; it is used only on the plane-deletion
        /// path.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(
            nameof(RemoveProjectionPlaneUsingInstrumentCommand));
    }
}
