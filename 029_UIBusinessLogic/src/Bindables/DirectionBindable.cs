using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;

using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Groups a direction vector with edit and reverse buttons under one composite; all three share
    /// group, order 1000 and visibility.
    /// </summary>
    public class DirectionBindable : RefreshableVmBase
    {
        /// <summary>
        /// Get-only with no initializer here, so the value stays null unless it is set from
        /// elsewhere.
        /// </summary>
        [Property(Group.None, true, 1000, null, CompositeGroup.Direction)]
        public UnitVectorValue Direction { get; }

        [Property(Group.None, true, 1000, null, CompositeGroup.Direction)]
        public ButtonValue EditDirectionButtonValue
        {
            get;
        }

        [Property(Group.None, true, 1000, null, CompositeGroup.Direction)]
        public ButtonValue ReverseDirectionButtonValue
        {
            get;
        }
    }
}
