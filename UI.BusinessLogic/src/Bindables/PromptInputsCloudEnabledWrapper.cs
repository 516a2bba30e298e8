/*
 * Extends the prompt-driven input wrapper with a second toggle, FromCloudInput, whose visibility
 * comes from a function the caller supplies. When the toggle starts, it builds a two-step prompt
 * workflow. The first step copies selected cloud points into the first holder of each input
 * bucket. The second sets each bucket's construction to the AlgoCircle method. The toggle itself
 * is created once, on first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Attributes;
using UI.Interfaces.Prompting;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class PromptInputsCloudEnabledWrapper : PromptInputsWrapper
    {
        private PromptToggleButtonValue _fromCloudInput;
        private readonly Func<bool> _determineCloudInputToggleVisibility;

        [Refreshable]
        public PromptToggleButtonValue FromCloudInput
        {
            get
            {
                if (_fromCloudInput == null)
                {
                    // The prompting manager is read through the facade on each call, so a null
                    // facade gives null instead of throwing. Both text suppliers return null.
                    _fromCloudInput = new PromptToggleButtonValue((() => _facade?.PromptingManager),
                        () => null, () => null, DisplayPropertyTooltip.None, HorizontalAlignment.Left);

                    // Runs each time a workflow is started, so the steps are rebuilt from whatever
                    // InputBuckets holds at that time.
                    _fromCloudInput.Workflow = () => {

                        var cmake = new ToyHolder<GARSALIA.Data.Metrology.CloudToy>();
                        var promptSteps = new List<IPromptStep>
                        {
                            new CopyPointsToCloudStep(Strings.Select_cloud_points_to_fit)
                            {
                                    // One parent cubby per input bucket, in bucket order.
                                    ParentCubbies = InputBuckets.Select(ib => ib.GetFirstHolderOfMe()).ToList()
                            }, 
                            new SetConstructionMethodStep(InputBuckets.
                                Select(ib => ib.GetMyIComputable()).
                                Cast<Construction>().
                                ToList(),
                                ConstructionMethod.AlgoCircle)
                        };
                        return new PromptWorkflow(_facade, promptSteps,
                            () => Strings.Make_Cloud_from_Cloud_Points);
                    };
                    // The caller's function is assigned as given and is checked whenever
                    // visibility is evaluated.
                    _fromCloudInput.VisibilityCheck = _determineCloudInputToggleVisibility;
                }
                return _fromCloudInput;
            }
        }

        public PromptInputsCloudEnabledWrapper(IFacade facade, IEnumerable<Toy> inputBuckets, IEnumerable<IPromptStep> promptSteps,
            Func<string> labelName, Func<string> promptLabel, Func<bool> cloudInputVisibility, Func<bool> buttonsEnabled = null)
            : base(facade, inputBuckets, promptSteps, labelName, promptLabel, buttonsEnabled)
        {
            _determineCloudInputToggleVisibility = cloudInputVisibility;
        }
    }
}
