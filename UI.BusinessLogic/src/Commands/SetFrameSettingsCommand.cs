/*
 * Replaces the settings of a frame wizard construction, as an undoable command. The constructor
 * keeps a MakeCopy of the current settings for Undo. Do and Undo both go through SetFrameSettings.
 * That method passes the chosen settings to TypedSettings.Set on the behavior's existing settings
 * object and then posts the change.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using UI.Localization;
using static UI.Interfaces.Commands.Base.CommandExtensionMethods;

namespace UI.BusinessLogic.Commands
{
    public class SetFrameSettingsCommand : CommandBase
    {
        private readonly Construction _frameToy;
        private readonly FrameWizardBehaviorSettings _newSettings;
        private readonly FrameWizardBehaviorSettings _previousSettings;

        public SetFrameSettingsCommand(IFacade facade, Construction frameToy, FrameWizardBehaviorSettings newSettings) : base(facade)
        {
            _frameToy = frameToy;
            _newSettings = newSettings;
            _previousSettings = (frameToy.Behavior as FrameWizardBehavior).TypedSettings.MakeCopy();
        }

        private void SetFrameSettings(FrameWizardBehaviorSettings settings)
        {
            var behavior = _frameToy.Behavior as FrameWizardBehavior;
            // This comparison must run before Set, because afterwards both sides match. When the
            // desired method changes, the input on the construction's view model is reset before
            // the new settings are applied.
            if (behavior.TypedSettings.DesiredMethod != settings.DesiredMethod)
            {
                ((FrameConstructionViewModel)Facade.WaitForToyToBeWrapped(_frameToy)).ResetInputBindable();
            }
            behavior.TypedSettings.Set(settings);
            PostChangesToToy(_frameToy);
        }

        public override async Task Do()
        {
            SetFrameSettings(_newSettings);
        }

        public override async Task Undo()
        {
            SetFrameSettings(_previousSettings);
        }

        public override string Description { get; set; }
    }
}
