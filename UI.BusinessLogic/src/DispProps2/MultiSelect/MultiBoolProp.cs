/*
 * A boolean property standing for several sources. It is set up through SetUpDataPropForMulti, and
 * its change command receives the Target() result as one list.
 */
using System.Collections.Generic;
using UI.BusinessLogic.DispProps2.Abstract;
using UI.BusinessLogic.DispProps2.SingleSelect;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.DispProps2.MultiSelect
{
    public class MultiBoolProp : BoolProp
    {
        public MultiBoolProp(IReadOnlyList<BoolProp> sourceProps) : base(null, null)
        {
            SetUpDataPropForMulti(sourceProps, this);
        }

        protected override ICommandBase GetCommand(bool value)
        {
            // The cast throws unless Target() returns a List<object>.
            return OnUserChanged(value, (List<object>)Target());
        }
    }
}
