/*
 * Adds a new play toy of type T, named NewPlayToyName and carrying the data toy held by Holder, to
 * the active play list when the step begins. It does this by running an AddPlayToyWithDataCommand,
 * whose action text is the localized Add_0_Action format filled in with the name.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class CreatePlayToyWithDataStep<T,TData> : PromptStepBase where T : PlayToyWithData<TData>, new() where TData : MetrologyBuildingToy
    {
        public ToyHolder<TData> Holder { get; }

        public string NewPlayToyName { get; }

        public CreatePlayToyWithDataStep(ToyHolder<TData> holder, string playToyName)
        {
            Holder = holder;
            NewPlayToyName = playToyName;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new CreatePlayToyWithDataStep<T, TData>(Holder, NewPlayToyName);
        }

        protected override async Task OnBegin()
        {
            // Holder.Toy is read when the step begins, not in the constructor, so the command gets
            // whatever the shared holder contains at that moment.
            var addPlayToyWithDataCmd = new AddPlayToyWithDataCommand<T, TData>(Facade, NewPlayToyName,
                Facade.PlayToysManager.ActivePlayList, Holder.Toy,
                string.Format(Strings.Add_0_Action, NewPlayToyName));
            await addPlayToyWithDataCmd.Run();
        }
    }
}
