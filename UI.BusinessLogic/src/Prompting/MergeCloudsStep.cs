/*
 * When the step begins, combines the cloud bundles in the given list by running a
 * CombineCloudBundlesCommand. An empty list does nothing. The list is read at begin time, and
 * copies of the step share the same list instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    public class MergeCloudsStep : PromptStepBase
    {
        private readonly List<CloudBundle> _holder;

        public MergeCloudsStep(List<CloudBundle> holder)
        {
            _holder = holder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new MergeCloudsStep(_holder);
        }

        protected override async Task OnBegin()
        {
            if (_holder.Any())
            {
                var combineBundlesCmd = new CombineCloudBundlesCommand(Facade, _holder);
                await combineBundlesCmd.Run();
            }
        }
    }
}
