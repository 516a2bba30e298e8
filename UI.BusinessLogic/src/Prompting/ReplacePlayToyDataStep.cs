/*
 * When the step begins, replaces the data of an existing play toy with the toy currently in Holder
 * by running an UpdatePlayToyDataCommand. UpdateNameToMatchData is passed to the command
 * unchanged.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Prompting
{
    public class ReplacePlayToyDataStep<T,TData> : PromptStepBase where T : PlayToyWithData<TData> where TData : MetrologyBuildingToy
    {
        public ToyHolder<TData> Holder { get; }
        public T ActionToUpdate { get; set; }
        public bool UpdateNameToMatchData { get; set; }

        public ReplacePlayToyDataStep(T actionToUpdate, ToyHolder<TData> holder, bool updateNameToMatchData = false)
        {
            Holder = holder;
            ActionToUpdate = actionToUpdate;
            UpdateNameToMatchData = updateNameToMatchData;
        }

        /// <summary>
        /// The copy shares the holder and the target play toy. ActionToUpdate and the flag are
        /// settable, so they can be changed before the step begins.
        /// </summary>
        protected override IPromptStep OnMakeCopy()
        {
            return new ReplacePlayToyDataStep<T, TData>(ActionToUpdate, Holder, UpdateNameToMatchData);
        }

        protected override async Task OnBegin()
        {
            var updateDataCmd = new UpdatePlayToyDataCommand<T, TData>(Facade, ActionToUpdate, Holder.Toy, UpdateNameToMatchData);
            await updateDataCmd.Run();
        }
    }
}
