/*
 * Shows a construction's method choice and, for fit-to-points constructions, the method last used.
 * Both values are built lazily on first read. Both query the construction's actual behavior on
 * each evaluation, so they follow changes to that behavior. Changing the selection issues a
 * command for this single construction, and the selector is hidden when the behavior offers no
 * selectable methods.
 */
using System.Linq;
using GARSALIA.Data.Metrology;

using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;

using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;

using UI.Interfaces.Data;
using UI.Localization;

using Strings = UI.Localization.Strings;
using UI.BusinessLogic.Commands;
using GARSALIA.Core;

namespace UI.BusinessLogic.Bindables
{
    public class ConstructionMethodsBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;
        public Construction Construction { get; }
        private SelectableValue<ConstructionMethod> _constructionMethods;
        private TextValue _actualConstructionMethod;

        public ConstructionMethodsBindable(IFacade facade, Construction construction)
        {
            this.Construction = construction;
            _facade = facade;

        }


        /// <summary>
        /// The selection reads DesiredConstructionMethod, whereas the companion text reads
        /// LastConstructionMethod. Orders 2 and 4 place them in that sequence within the shared
        /// composite group.
        /// </summary>
        [Property(Composite = CompositeGroup.ConstructionMethods, Order = 2)]
        public SelectableValue<ConstructionMethod> ConstructionMethods => _constructionMethods ?? (_constructionMethods = new SelectableValue<ConstructionMethod>(true,
            () => Construction.GetActualBehavior().SelectableConstructionMethods,
            () => Construction.GetActualBehavior().DesiredConstructionMethod,
            () => Strings.Construction_Method,
            DisplayPropertyTooltip.None,
            namer: method => EnumHelper.GetLocalizationKey(method).Translate())
        {
            OnUserChanged = () => new SetConstructionMethodCommand(_facade, Construction.Yield(), _constructionMethods.CurrentSelection),
            VisibilityCheck = () => Construction.GetActualBehavior().SelectableConstructionMethods.Any()
        });

        /// <summary>
        /// Visible only while the desired method is FitToPoints. For any other desired method, the
        /// last-used method is not shown.
        /// </summary>
        [Property(Composite = CompositeGroup.ConstructionMethods, Order = 4)]
        public TextValue ActualConstructionMethod => _actualConstructionMethod ?? (_actualConstructionMethod = new TextValue(() => _facade,
            () => Strings.SelectedMethod,
            DisplayPropertyTooltip.None,
            true)
        {
            DataSource = () => EnumHelper.GetLocalizationKey(this.Construction.GetActualBehavior().LastConstructionMethod).Translate(),
            VisibilityCheck = () => Construction.GetActualBehavior().DesiredConstructionMethod == ConstructionMethod.FitToPoints
        });
    }
}
