/*
 * Builds the view model for a play step that only presents a message and runs nothing: Play yields
 * no command and BlockingMessage is true. Both constructors call CommonInit, which turns message
 * display on and creates an expanded message group. GetObjectData adds nothing of its own, so a
 * deserialized instance gets this setup from CommonInit rather than from stored values.
 */
namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    using System;
    using System.Runtime.Serialization;

    using GARSALIA.Data.Metrology;

    using UI.BusinessLogic.DisplayProperties;
    using UI.BusinessLogic.Mapping;
    using UI.Interfaces.Commands.Base;
    using UI.Interfaces.Data;
    using UI.Localization;
    using Strings = UI.Localization.Strings;

    [Serializable]
    public class PlayInstructionViewModel : PlayToyViewModel<PlayInstruction>
    {
        protected PlayInstructionViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The message settings are not serialized, so they are rebuilt here exactly as in the
            // normal constructor.
            CommonInit();
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public PlayInstructionViewModel(PlayInstruction toy, IFacade facade) : base(toy, facade)
        {
            CommonInit();
        }

        private void CommonInit()
        {
            _showMessage = true;
            MessageGroup = new ContainerDetail() { IsExpanded = true, HeaderString = () => Strings.Message };
        }

        /// <summary>
        /// An instruction step has nothing to execute, so the factory always returns null.
        /// </summary>
        protected override Func<ICommandBase> Play => () => null;

        protected override bool BlockingMessage => true;

    }
}
