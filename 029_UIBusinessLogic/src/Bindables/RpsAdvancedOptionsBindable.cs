using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys.Adjustments;
using UI.BusinessLogic.ViewModels.Toys.Adjustments.WizardSteps;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.BusinessLogic.Sequences;
using GARSALIA.Core;
using UI.Interfaces.Data;
using UI.BusinessLogic.ViewModels.Sequences;
using UI.Injection.DependencyInjection;
using UI.Localization;
using UI.BusinessLogic.DisplayProperties.XamlAttributes;
using UI.BusinessLogic.Commands.PropertySetters;
using UI.BusinessLogic.Commands.CommandDisambiguation;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.Commands.UserActions.Bindables;
using GARSALIA.Fitting.Defaults;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.UserActions;
using UI.BusinessLogic.DataAccess;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Injection;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.BusinessLogic.Commands.Selection;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Metrology;
using GARSALIA.Data.Metrology.WorkSteps;
using GARSALIA.Logging;
using UI.BusinessLogic.Commands.Actions;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Gives advanced options access to the alignment view model of the given toy.
    /// </summary>
    public class RpsAdvancedOptionsBindable
    {
        private readonly Toy _toy;

        /// <summary>
        /// This is null when the toy's view model is not an RpsAlignmentViewModel.
        /// </summary>
        public RpsAlignmentViewModel AlignmentVm => _toy.GetViewModel() as RpsAlignmentViewModel;

        public RpsAdvancedOptionsBindable(Toy toy)
        {
            _toy = toy;
        }
    }
}
