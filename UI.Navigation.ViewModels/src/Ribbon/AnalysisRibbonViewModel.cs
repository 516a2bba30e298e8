/*
 * Ribbon view model for analysis actions, exported as one shared instance. Each command property
 * builds a new DelegateCommand every time it is read. Each command then builds and runs a one-shot
 * business command against the current Facade.
 */
using System.Composition;
using System.Windows.Input;
using Prism.Commands;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.BusinessLogic.Prompting;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.Navigation.ViewModels.Ribbon
{
    [Export]
    [System.Composition.Shared]
    public class AnalysisRibbonViewModel : ViewModelBase
    {
        public ICommand OnAddPointGroupOperator
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        // Don't honor the add-selected-to-this setting here since we built this button a while ago and don't want to touch some existing keyboard management code.

                        bool addSelectedToFeature = UI.Injection.IoC.GetInstance<UI.Interfaces.UI.IKeyboardHelper>().IsModifierKeyPressed(Interfaces.UI.ModifierKeys.Shift);
                        // Holding Shift passes the currently selected cubbies to the point group
                        // construction; without Shift, null is passed instead.
                        new CreateConstructionCommand(Facade, new PointGroupBehavior(), true, null, addSelectedToFeature ? Facade.SelectionManager.SelectedCubbies : null, false).Run();
                    }
                    );
            }
        }

        public ICommand CreateCrossSectionCommand
        {
            get
            {
                return new DelegateCommand
                    (() =>
                    {
                        // Each invocation runs a new cross-section command against whatever Facade
                        // is current at that moment.
                        new CreateCrossSectionCommand(Facade).Run();
                    }
                    );
            }
        }

    }
}
