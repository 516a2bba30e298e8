/*
 * Base view model for a single weight entry. It holds the facade and the weight and exposes two
 * visibility flags that forward to callbacks from the creator. UsingComponent, ComponentValue and
 * GetCommandForNewValue default to null, and subclasses override them to supply the checkbox, the
 * value field and the command that applies a new value. A processor refresh re-raises both
 * visibility flags.
 */
using System;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using GARSALIA.Core;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.BusinessLogic.Bindables
{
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
        /// The callback runs on every read, so no state is stored here; a null callback throws.
        /// </summary>
        public bool ComponentValueVisible => _componentValueVisible();

        public bool IsCheckBoxVisible => _checkBoxVisible();

        public virtual BoolValue UsingComponent { get; }

        public virtual UnitlessValue ComponentValue { get; }

        /// <summary>
        /// The base version offers no command; overriding types build one that applies the new
        /// value to Weight.
        /// </summary>
        public virtual ICommandBase GetCommandForNewValue(double newValue)
        {
            return null;
        }

        public override void ProcessorRefresh()
        {
            // The base refresh runs before the two visibility flags are raised.
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(ComponentValueVisible));
            RaisePropertyChanged(nameof(this.IsCheckBoxVisible));
        }
    }
}
