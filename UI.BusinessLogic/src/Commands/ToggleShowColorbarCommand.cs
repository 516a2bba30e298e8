/*
 * Shows or hides color bars for a set of toys on an overlay as an undoable command. Do first drops
 * providers already in the target state, so Undo and Redo flip only the ones it changed and
 * refresh their colorizer view models.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using IFacade = UI.Interfaces.Data.IFacade;
using IColorBarOverlay = UI.Data.Data.IColorBarOverlay;

namespace UI.BusinessLogic.Commands
{
    public class ToggleShowColorbarCommand : CommandBase
    {
        private readonly bool _newValue;
        private readonly List<Toy> _changedProviders;
        private readonly IColorBarOverlay _overlay;

        public ToggleShowColorbarCommand(IFacade facade, IEnumerable<Toy> colorSettingProviders, bool newValue, IColorBarOverlay overlay) : base(facade)
        {
            _changedProviders = colorSettingProviders.ToList();
            _newValue = newValue;
            _overlay = overlay;
        }

        public override async Task Do()
        {
            // Remove any that are already in the state we are going to set them to, as we don't want them to undo those.
            for (int i = _changedProviders.Count-1; i >= 0; i--)
            {
                // Walking backwards keeps RemoveAt from shifting entries that have not been
                // checked yet.
                var provider = _changedProviders[i];
                bool isVisible = _overlay.IsColorbarVisible(provider);

                // Removes the provider when its visibility already equals the target, for example
                // a visible bar when _newValue is true.
                if ((isVisible && _newValue) || (!isVisible && !_newValue))
                    _changedProviders.RemoveAt(i);
            }

            ToggleShowColorbar(true);
        }

        public override async Task Undo()
        {
            ToggleShowColorbar(false);
        }

        public override async Task Redo()
        {
            ToggleShowColorbar(true);
        }

        private void ToggleShowColorbar(bool goToNewValue)
        {
            Facade.WaitForBuildingChangeQueueToCatchUp();

            // Undo sets !_newValue, which every remaining provider had before Do, because the
            // providers that already matched were removed.
            _overlay.SetColorbarVis(_changedProviders, goToNewValue ? _newValue : !_newValue);

            Facade.RequestRefresh(_changedProviders.Select(pro => ((IProvideColorizationSettingsViewModel)Facade.ViewModelForToy(pro)).ToleranceSettingsBindable.ColorizerBindable));
        }

        /// <summary>
        /// If every provider was already in the target state, nothing changed and there is nothing
        /// to undo.
        /// </summary>
        protected override bool Undoable => _changedProviders.Any();

        public override string Description
        {
            get => _newValue ? Strings.ShowColorbar : Strings.HideColorbar;
            set { }
        }
    }
}
