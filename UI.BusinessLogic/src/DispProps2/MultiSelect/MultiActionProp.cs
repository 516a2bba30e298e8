/*
 * Combines several action properties into one for a multi-selection. Activation comes from the
 * first source, and the caption is either the text all sources share or a marker when they
 * disagree.
 */
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.DispProps2.Abstract;
using UI.BusinessLogic.DispProps2.SingleSelect;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.DispProps2.MultiSelect
{
    public class MultiActionProp : ActionProp
    {
        /// <summary>
        /// sourceProps must be non-empty, because First() throws on an empty list. The base gets no
        /// target getter, and SetUpDisplayPropForMulti receives the sources and this instance.
        /// </summary>
        public MultiActionProp(IReadOnlyList<ActionProp> sourceProps) : base(null)
        {
            SetUpDisplayPropForMulti(sourceProps, this);

            var cmd = sourceProps.First();
            OnUserActivated = cmd.OnUserActivated;
            // Recomputed on every read. For example, contents "Go","Go" give "Go", while
            // "Go","Stop" break at the second entry and give "*".
            Content = () =>
            {
                var cont = sourceProps[0].Content();
                var diff = false;

                for (var i = 1; i < sourceProps.Count; i++)
                    if (!sourceProps[i].Content().Equals(cont))
                    {
                        diff = true;
                        break;
                    }

                return diff ? "*" : cont;
            };
        }

        /// <summary>
        /// Passes OnUserActivated the Target() result cast to List&lt;object&gt;, rather than the
        /// single-target form the base uses.
        /// </summary>
        protected override ICommandBase GetCommand()
        {
            return OnUserActivated((List<object>)Target());
        }
    }
}
