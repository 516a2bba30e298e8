/*
 * Menu action that offers one entry per ColorizationMode for selected toys whose view models
 * provide colorization settings. It fixes its graphics settings once, at construction. It marks a
 * mode as selected when the Define helper's result over the selected view models' current modes
 * equals that mode. Choosing an entry builds a SetColorizationForToysOnGraphicsPaneCommand for the
 * selected toys that carry regional values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using UI.BusinessLogic.Helpers;
using UI.Data.Data;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Colorization mode sets colorization on a given graphics pane. Due to the nature of 3d graphics, it is reasonable that the
    /// action only appears in graphics pane contexts and always applies to the specified graphics pane
    /// </summary>
    public class SetGraphicsColorizationUserAction : EnumUserAction<ColorizationMode>
    {
        public SetGraphicsColorizationUserAction(IFacade facade) : base(facade)
        {
            // This falls back to the main pane's settings when no active view has graphics or that
            // view's settings are null. Because the value is captured here, later changes of the
            // active view do not retarget this action.
            _graphicSettings = Injector.GetInstance<IWorkspaceManager>().GetActiveViewWithGraphics()?.GetGraphicsSettings ??
                               Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicSettings;
        }

        protected override Func<ColorizationMode, List<IToyViewModel>, bool> IsEnumSelected => (mode, selected) =>
            selected.OfType<IProvideColorizationSettingsViewModel>().ToList()
                .Define(c => (ColorizationMode?) _graphicSettings.CurrentColorizationMode((IRegionalValues) c.GetToy()), false) ==
            mode;
        
        /// <summary>
        /// OfType drops any selected toy that is not an IRegionalValues, so those toys keep their
        /// mode.
        /// </summary>
        protected override Func<ColorizationMode, List<IToyViewModel>, ICommandBase> OnSelected => (mode, toyVms) =>
            new SetColorizationForToysOnGraphicsPaneCommand(Facade, toyVms.Select(tvm => tvm.GetToy()).OfType<IRegionalValues>().ToList(), mode, _graphicSettings);

        protected override Func<ColorizationMode, string> GetLocalizedName => mode => mode.GetLocalizationKey();

        /// <summary>
        /// Only view models that implement IProvideColorizationSettingsViewModel can take part in
        /// this action.
        /// </summary>
        protected override Func<IToyViewModel, bool> IsToyVmSelectable =>
            toyVm => toyVm is IProvideColorizationSettingsViewModel;

        public override string MenuTitle => Strings.Colorization;

        public override int Priority => 500;

        private readonly IGraphicSettings _graphicSettings;
    }
}
