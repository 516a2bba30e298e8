/*
 * Ribbon view model for creating features. Most commands choose a construction behavior for a
 * shape and hand it to CreateConstruction, which runs a CreateConstructionCommand on the current
 * Facade. Holding Shift feeds the current selection into the new item. A name is taken from the
 * projection plane selector when its next-name control is enabled. The class also owns a lazily
 * built toggle button that starts the offset-points prompt workflow, and it rewires that button
 * when a different Facade is assigned.
 */
using System.Composition;
using System.Windows.Input;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;
using ModifierKeys = UI.Interfaces.UI.ModifierKeys;

namespace UI.Navigation.ViewModels.Ribbon
{
    [Export]
    [System.Composition.Shared]
    public class FeaturesRibbonViewModel : ViewModelBase
    {
        /// <summary>
        /// Each shape property below returns a new command on every read, and that command calls
        /// CreateConstruction with a fresh behavior, so no behavior instance is shared between
        /// runs.
        /// </summary>
        public ICommand OnCreatePointFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new PointBehavior())
                    );
            }
        }

        public ICommand OnCreateLineFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new LineBehavior())
                    );
            }
        }

        public ICommand OnCreatePlaneFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new PlaneBehavior())
                    );
            }
        }

        public ICommand OnCreateCircleFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new CircleBehavior())
                    );
            }
        }

        public ICommand OnCreateSlotFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new SlotBehavior())
                    );
            }
        }

        public ICommand OnCreateEllipseFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new EllipseBehavior())
                    );
            }
        }

        public ICommand OnCreateCylinderFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new CylinderBehavior())
                    );
            }
        }

        public ICommand OnCreateSphereFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new SphereBehavior())
                    );
            }
        }

        public ICommand OnCreateConeFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new ConeBehavior())
                    );
            }
        }

        public ICommand OnCreateTorusFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new TorusBehavior())
                    );
            }
        }

        public ICommand OnCreateParaboloidFeature
        {
            get
            {
                return new DelegateCommand
                    (() => CreateConstruction(new ParaboloidBehavior())
                    );
            }
        }

        public ICommand OnCreateAvgPointFeature
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        // An average point is a point behavior whose construction method is forced
                        // to fit to points; the remaining arguments match CreateConstruction.
                        var avgBehavior = new PointBehavior() { DesiredConstructionMethod = ConstructionMethod.FitToPoints };
                        new CreateConstructionCommand(Facade, avgBehavior, true, null, IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Shift) ? Facade.SelectionManager.SelectedCubbies : null, useCustomName: GetCustomName()).Run();
                    }
                    );
            }
        }

        public ICommand OnCreatePointGroup
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        bool hasSticky = IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Shift);
                        // With Shift held, the selected cubbies become the group's inputs;
                        // otherwise inputs is null. The primary HUD model is given as the
                        // instrument whose sticky state is affected, and Name may be null.
                        new CreatePointGroupCommand(Facade, inputs: hasSticky ? Facade.SelectionManager.SelectedCubbies : null) { InstrumentWhoseStickyIsAffected = Facade.InstManager.PrimaryHudModel, Name = GetCustomName()}.Run();
                    }
                    );
            }
        }


        public ICommand OnCreateCloudBundle
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        // The cloud bundle is created with no parent cubby and takes the optional
                        // custom name.
                        new CreateCloudBundleCommand(Facade, parentCubby: null)
                        {
                            CustomName = GetCustomName() 
                        }.Run();
                    }
                    );
            }
        }

        /// <summary>
        /// Shared path for the shape commands. Shift is checked when the command runs: if held,
        /// Facade.SelectionManager.SelectedCubbies is passed; if not, null is passed.
        /// </summary>
        private void CreateConstruction(ConstructionBehavior beh)
        {
            new CreateConstructionCommand(Facade, beh, true, null, IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Shift) ? Facade.SelectionManager.SelectedCubbies : null, useCustomName: GetCustomName()).Run();
        }

        /// <summary>
        /// Returns null when the next-feature-name control on the projection plane selector's data
        /// context is disabled, so the command gets no name. Otherwise it asks that view model for
        /// the next unique feature name.
        /// </summary>
        private string GetCustomName()
        {
            var vm = Facade.ProjectionPlaneSelector.DataContext;

            if (!vm.NextFeatureNameControlIsEnabled)
                return null;

            return vm.GetNextUniqueFeatureName();
        }

        private PromptToggleButtonValue _createOffsetPoints;
        public PromptToggleButtonValue CreateOffsetPointsButton
        {
            get
            {
                if (_createOffsetPoints == null)
                {
                    // The prompting manager is supplied as a lambda using Facade?., so it is
                    // re-read on each call and is null while no Facade is set.
                    _createOffsetPoints = new PromptToggleButtonValue(
                        () => Facade?.PromptingManager,
                        () => Strings.Make_Offset_Points,
                        () => Strings.Make_Offset_Points,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Stretch
                        );

                    // Each time the toggle starts, this creates a new offset-points view model and
                    // selection step, shows the dialog, and returns a workflow on the current
                    // Facade.
                    _createOffsetPoints.Workflow = () =>
                    {
                        var vm = new CreateOffsetPointsViewModel();

                        var pt = new MakeOffsetPointFromSelectionStep(vm);

                        vm.ShowAndForget();

                        var newPromptWorkflow = new PromptWorkflow(Facade, pt, () => Strings.Make_Offset_Points);

                        // Closing the dialog is tied to the end of the workflow, so the window
                        // does not outlive its prompt.
                        newPromptWorkflow.DoWhenEnded(() => vm.ForceClose());

                        return newPromptWorkflow;
                    };
                }

                return _createOffsetPoints;
            }
        }
        public override IFacade Facade
        {
            get { return base.Facade; }
            set
            {
                // Assigning the same Facade again returns early, so ListenForPrompting is not
                // repeated.
                if (Facade == value)
                    return;

                base.Facade = value;

                // This runs after base.Facade is set, so the button's prompting-manager lambda
                // resolves against the new Facade. Reading the property also creates the button if
                // it does not exist yet.
                CreateOffsetPointsButton.ListenForPrompting();
            }
        }

    }
}
