/*
 * Wraps one check toy as a list entry, exposing its main symbol and its descriptive name, with an
 * empty name when none is set. ToString returns that name, so plain text displays show it.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Localization;

namespace UI.BusinessLogic.Bindables.Components
{
    public class GDTCheckWrapperItem:RefreshableVmBase
    {
        public GDTCheckWrapperItem(GDTCheckToy checkToy)
        {
            CheckToy = checkToy;
        }

        public GDTCheckToy CheckToy { get; }

        public virtual char GDTLabel => GDTStringFormatHelper.GetMainSymbolForCheckType(CheckToy, null);

        public virtual string Name => CheckToy.DescriptiveName ?? "";
        public override string ToString()
        {
            return Name;
        }
    }
}
