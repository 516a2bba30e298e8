/*
 * Builds the view model for a play step that connects or disconnects a single instrument. The
 * instrument comes from the base class, and the action comes from a selectable value whose changes
 * set the private option field by name through a SetViewModelPropertyCommand. When played, the
 * current instrument and option become a connect or disconnect command, or no command if no
 * instrument is set.
 */
namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using GARSALIA.Core;
    using GARSALIA.Data.Metrology;

    using UI.BusinessLogic.Commands;
    using UI.BusinessLogic.DisplayProperties;
    using UI.BusinessLogic.Helpers;
    using UI.BusinessLogic.Mapping;
    using UI.BusinessLogic.Prompting;
    using UI.Interfaces.Commands.Base;
    using UI.Interfaces.Data;
    using UI.Localization;
    using Strings = UI.Localization.Strings;

    [Serializable]
    class PlayInstrumentConnectionViewModel : PlayToyWithSingleInstrumentViewModelBase<PlayInstrumentConnection>
    {
        /// <summary>
        /// Chosen action. Its name is also passed to GetPropOrField as a string, so a rename must
        /// be matched there.
        /// </summary>
        private ConnectOrDisconnectOption _connectOrDisconnect;

        protected PlayInstrumentConnectionViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The serialization key "ConnectOrDisconnect" differs from the field name, so it must
            // match GetObjectData, not the string used by GetPropOrField.
            info.GetValue("ConnectOrDisconnect", out _connectOrDisconnect);
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ConnectOrDisconnect", _connectOrDisconnect);
            base.GetObjectData(info, context);
        }

        public PlayInstrumentConnectionViewModel(PlayInstrumentConnection instrument, IFacade facade) : base(instrument, facade)
        {
        }

        protected override Func<ICommandBase> Play
        {
            get
            {
                return () =>
                {
                    var instrument = Toy.GetData();
                    if(instrument == null)
                    {
                        return null;
                    }

                    // Only Connect produces a connect command, so any other member of the enum
                    // leads to a disconnect.
                    if(_connectOrDisconnect == ConnectOrDisconnectOption.Connect)
                    {
                        return new ConnectInstrumentCommand(Facade, instrument.YieldList());
                    }
                    else
                    {
                        return new DisconnectInstrumentCommand(Facade, instrument.YieldList(), false, false);
                    }
                };
            }
        }

        private static IEnumerable<ConnectOrDisconnectOption> ConnectOrDisconnectOptions
        {
            get
            {
                return System.Enum.GetValues(typeof(ConnectOrDisconnectOption)).Cast<ConnectOrDisconnectOption>();
            }
        }

        private SelectableValue<ConnectOrDisconnectOption> _connectOrDisconnectDisplay;

        [Property(Group.None, true, 30, "SelectableValueLabelLeft", CompositeGroup.None)]
        public SelectableValue<ConnectOrDisconnectOption> ConnectOrDisconnectDisplay
        {
            get
            {
                if(_connectOrDisconnectDisplay == null)
                {
                    _connectOrDisconnectDisplay = new SelectableValue<ConnectOrDisconnectOption>(false,
                        () => ConnectOrDisconnectOptions,
                        () => _connectOrDisconnect,
                        () => Strings.Action);
                    // The user's choice is applied as a command that sets "_connectOrDisconnect".
                    // The getter lambda above then reflects the new value in the display.
                    _connectOrDisconnectDisplay.OnUserChanged = () => new SetViewModelPropertyCommand(
                        Facade,
                        this.GetPropOrField("_connectOrDisconnect"),
                        Toy,
                        (toyVm) => toyVm,
                        _connectOrDisconnectDisplay.CurrentSelection);
                    // Shows each option by the translation of its localization key.
                    _connectOrDisconnectDisplay.NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate();
                }

                return _connectOrDisconnectDisplay;
            }
        }

        /// <summary>
        /// Supplies the prompt text for the base class's instrument-pick step.
        /// </summary>
        protected override string PickInstrumentStepLabel
        {
            get
            {
                return Strings.Select_the_instrument_to_connect_or_disconnect;
            }
        }
    }
}
