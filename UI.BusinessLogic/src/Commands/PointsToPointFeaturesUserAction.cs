/*
 * Converts selected free-standing point toys into point feature constructions, letting the user
 * choose from a context menu whether each point becomes the new construction's nominal or its
 * input. The user action filters the context selection, shows the menu and passes the cubbies and
 * the choice to the command. For each point, the command runs a chain of nested create, delete,
 * copy or set-nominal, and rename commands, and records each one in a single list that undo and
 * redo replay. Undo and redo reverse that list in place, so they must alternate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.Interfaces;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Interfaces.Data;
using UI.Interfaces.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands {
    /// <inheritdoc />
    /// <summary>
    /// Puts a context menu entry in the measurment tree or spinner list for converting point toys (which are not features) into features.
    /// </summary>
    public class PointsToPointFeaturesUserAction : UserAction {
        /// <summary>
        /// Performs the conversion
        /// </summary>
        /// <returns></returns>
        protected override async Task OnExecute () {
            // Only point toys that no construction produces qualify, and an empty selection ends
            // the action before any menu is shown.
            var selectedCubs = SelectedPointToyCubbies;
            if (!selectedCubs.Any ())
                return;

            // This stays null if the menu closes without either entry being chosen, which cancels
            // the action below.
            bool? treatAsNominal = null;
            var coms = Injector.GetInstance<IContextMenuService>();
            await coms.AddMenuItems ( (Strings.SetAsNominal, () => treatAsNominal = true),
                (Strings.SetAsInput, () => treatAsNominal = false ) );
            await coms.Show ();
            if ( !treatAsNominal.HasValue )
                return;

            var cmd = new PointsToPointFeaturesCommand (Facade, selectedCubs, treatAsNominal.Value );

            await cmd.Run();
        }

        /// <summary>
        /// New title
        /// </summary>
        public override string MenuTitle => Strings.Convert_to_Point_Feature;

        /// <summary>
        /// Determines whether the action can run
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanExecute () {
            return SelectedPointToyCubbies.Any ();
        }

        /// <summary>
        /// The selection containing point toys
        /// </summary>
        private List<Cubby> SelectedPointToyCubbies => ContextCubbies.Where(cub => cub.GetToy() is PointToy pt && pt.GetConstructionWhoMakesMe() == null).ToList();
    }

    /// <inheritdoc />
    /// <summary>
    /// Does actual conversion
    /// </summary>
    public class PointsToPointFeaturesCommand : CommandBase {
        private readonly bool _setAsNominal;

        /// <summary>
        /// The constructor copies the cubbies into a list, so a lazy sequence is read once and its
        /// order stays fixed.
        /// </summary>
        private List<Cubby> CubbiesHoldingPointsToBecomeFeatures { get; }

        /// <summary>
        /// Gets the command description
        /// </summary>
        public override string Description { get; set; } = Strings.Convert_to_Point_Feature;

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="facade"></param>
        /// <param name="cubbiesHoldingPointsToBecomeFeatures"></param>
        /// <param name="setAsNominal"></param>
        public PointsToPointFeaturesCommand (IFacade facade, 
            IEnumerable<Cubby> cubbiesHoldingPointsToBecomeFeatures,
            bool setAsNominal) : base(facade) {
            CubbiesHoldingPointsToBecomeFeatures = cubbiesHoldingPointsToBecomeFeatures.ToList ();
            _setAsNominal = setAsNominal;
        }

        /// <summary>
        /// Every nested command, in the order it ran; Undo and Redo walk this list.
        /// </summary>
        readonly List<ICommandBase> _commands = new List<ICommandBase> ();

        /// <summary>
        /// Do the command
        /// </summary>
        /// <returns></returns>
        public override async Task Do () {
            // Maps each created construction to the name taken from its point, and keeps the
            // entries across iterations for the rename pass.
            var constructionNames = new Dictionary<Construction, string>();
            foreach (var cub in CubbiesHoldingPointsToBecomeFeatures) {
                var pt = (PointToy)cub.GetToy ();
                var newFeatureName = pt.Name;
                var addConstructionCmd = new CreateConstructionCommand (Facade,
                    new PointBehavior (), false, // the destination is overridden afterwards
                    useCustomName: newFeatureName);
                await this.DoNestedCommand (addConstructionCmd);
                _commands.Add (addConstructionCmd);
                // Takes the first created cubby that holds a geometry construction with point
                // behavior; First throws if the create command produced none.
                Construction newConstruction = (Construction) addConstructionCmd.NewCubbiesCreated
                    .First (c => c.Data is GeometryConstruction cons && cons.Behavior is PointBehavior)
                    .Data;
                constructionNames.Add( newConstruction, newFeatureName);

                DeleteCommand delCmd;
                // Nominal path: the point instance is deleted first, and the point is then set as
                // the construction's nominal. A target toy left with no holders is first
                // downgraded to a new point toy, and that new toy becomes the nominal.
                if ( _setAsNominal ) {
                    delCmd = new DeleteCommand (Facade, cub.Yield (), DeletionMode.DeleteInstance);
                    await this.DoNestedCommand (delCmd);
                    _commands.Add (delCmd);
                    if (pt is TargetToy tt && !pt.WhoHoldsMe.Any()) {
                        pt = tt.DowngradeTargetToyToNewPointToy ();
                    }
                    var setNomCmd = new SetNominalCommand (Facade, newConstruction.Yield (), pt);
                    await this.DoNestedCommand (setNomCmd);
                    _commands.Add (setNomCmd);
                } else {
                    // Input path: a copy of the point goes into the construction's input bucket
                    // before the original instance is deleted.
                    var copyCmd = new CopyCommand (Facade, cub.Yield (), newConstruction.GetInputBucket ());
                    await this.DoNestedCommand (copyCmd);
                    _commands.Add (copyCmd);
                    delCmd = new DeleteCommand (Facade, cub.Yield (), DeletionMode.DeleteInstance);
                    await this.DoNestedCommand (delCmd);
                    _commands.Add (delCmd);
                }

                // rename any toys which miss out on the CreateConstructionCommand anonymous rename... 
                // I mean namerecovery because of Naming Rules (specfically, digit suffix rule)
                foreach (var constructionWithName in constructionNames) {
                    var renCmd = new RenameToyCommand(Facade, constructionWithName.Key, constructionWithName.Value, false, false);
                    await this.DoNestedCommand ( renCmd );
                    _commands.Add ( renCmd );
                }                
            }
            RequestDirtSweep ();
        }

        /// <summary>
        /// Undoes the command
        /// </summary>
        /// <returns></returns>
        public override async Task Undo () {
            // Reversing in place makes undo run newest first; Redo reverses the list again to
            // restore creation order, so Undo and Redo calls must alternate.
            _commands.Reverse ();
            foreach (var cmd in _commands) {
                await cmd.Undo ();
            }
            RequestDirtSweep ();
        }

        /// <summary>
        /// Re-does the command
        /// </summary>
        /// <returns></returns>
        public override async Task Redo () {
            _commands.Reverse ();
            foreach (var cmd in _commands) {
                await cmd.Redo ();
            }
            RequestDirtSweep ();
        }
    }
}
