/*
 * A text property standing for several sources. It is set up through SetUpDataPropForMulti and
 * reuses one source's validation.
 */
using System.Collections.Generic;

using UI.BusinessLogic.DispProps2.Abstract;
using UI.BusinessLogic.DispProps2.SingleSelect;

namespace UI.BusinessLogic.DispProps2.MultiSelect
{
    public class MultiTextProp : TextProp
    {
        public MultiTextProp(IReadOnlyList<TextProp> sourceProps) : base(null, null)
        {
            SetUpDataPropForMulti(sourceProps, this);
            // Only the first source's ValidCheck is kept, so sourceProps needs at least one entry.
            ValidCheck = sourceProps[0].ValidCheck;
        }
    }
}
