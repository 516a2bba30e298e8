/*
 * Wraps an instrument toy's view model for scripts and adds no members beyond those of the base
 * wrapper type.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Data
{
    public class IN_Instrument : IN_UserScripts.Data.Base.IN_DataTyped<InstrumentToyViewModel>
    {
        public IN_Instrument(InstrumentToyViewModel vm) : base(vm)
        {
          
        }
    }
}
