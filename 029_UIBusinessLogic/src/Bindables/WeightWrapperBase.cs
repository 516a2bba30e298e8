using System;
using GARSALIA.Core.Enumerables;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.WorkSteps;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Sequences;
using UI.BusinessLogic.Services;
using UI.BusinessLogic.ViewModels.Toys.Adjustments;
using UI.BusinessLogic.ViewModels.Toys.Adjustments.WizardSteps;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Fitting.Defaults;
using UI.BusinessLogic.Metrology.Lengths;
using UI.BusinessLogic.Metrology.Vectors;
using UI.Injection.DependencyInjection;
using UI.BusinessLogic.ViewModels.Sequences;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.BusinessLogic.Commands.CommandDisambiguation;
using GARSALIA.Core;
using UI.Interfaces.UserActions;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.Commands.UserActions.Bindables;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.BusinessLogic.Commands.PropertySetters;
using UI.BusinessLogic.Metrology;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Base for weight editors; subclasses supply UsingComponent, ComponentValue and the command
    /// that sets a new value.
    /// </summary>
    public class WeightWrapperBase : RefreshableVmBase
    {
        protected readonly IFacade _facade;

        private readonly Func<bool> _componentValueVisible;
        private readonly Func<bool> _checkBoxVisible;

        public WeightWrapperBase(IFacade facade, WeightToyVector weight, Func<bool> componentValueVisible, Func<bool> checkBoxVisible)
        {
            _facade = facade;
            Weight = weight;
            _componentValueVisible = componentValueVisible;
            _checkBoxVisible = checkBoxVisible;
        }

        public WeightToyVector Weight { get; }

        /// <summary>
        /// Visibility is evaluated through the supplied delegates on each read, so ProcessorRefresh
        /// must raise changes for the UI to notice.
        /// </summary>
        public bool ComponentValueVisible => _componentValueVisible();

        public bool IsCheckBoxVisible => _checkBoxVisible();

        public virtual BoolValue UsingComponent { get; }

        public virtual UnitlessValue ComponentValue { get; }

        /// <summary>
        /// The base produces no command; subclasses that allow editing override this.
        /// </summary>
        public virtual ICommandBase GetCommandForNewValue(double newValue)
        {
            return null;
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(ComponentValueVisible));
            RaisePropertyChanged(nameof(this.IsCheckBoxVisible));
        }
    }
}
