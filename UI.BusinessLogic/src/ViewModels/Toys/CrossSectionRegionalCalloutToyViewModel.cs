/*
 * Specializes the regional value callout for cross sections. Its context menu drops the show-only
 * and visibility actions, and an overlay refresh redraws the cross section cut views through the
 * views manager.
 */
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    /// <summary>
    /// A callout used to show the regional statistics for a cross section.
    /// </summary>
    [System.Serializable]
    public class CrossSectionRegionalCalloutToyViewModel : CalloutRegionalValueToyViewModel
    {
        /// <summary>
        /// Deserialzation Constructor
        /// </summary>
        public CrossSectionRegionalCalloutToyViewModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CrossSectionRegionalCalloutToyViewModel(CalloutRegionalValueToy toy,  IFacade facade) : base(toy, facade)
        {
        }

        /// <summary>
        /// Copy Contructor
        /// </summary>
        public CrossSectionRegionalCalloutToyViewModel(CalloutRegionalValueToyViewModel source) : base(source)
        {
        }

        /// <inheritdoc />
        public override List<IUserAction> GetMenuItems()
        {
            var retVal = base.GetMenuItems();
            // Removes every item of either type, subclasses included, from the list the base
            // built.
            retVal.RemoveAll(ua => ua is ShowOnlyUserAction || ua is SetVisibilityUserAction);
            return retVal;
        }

        /// <inheritdoc />
        protected override void RefreshOverlay()
        {
            // Replaces the base overlay refresh entirely, because the base method is not called.
            CrossSectionCutViewsManager.RefreshCutViews();
        }
    }
}
