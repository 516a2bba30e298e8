/*
 * Menu action that builds a new RemoveUnMeasuredFeaturesCommand on each execution and returns the
 * task from its Run, so awaiting the action awaits the command.
 */
namespace UI.BusinessLogic.Commands
{
    using System.Threading.Tasks;
    using UI.Interfaces.Data;
    using UI.Injection;
    using Localization;

    public class RemoveUnMeasuredFeaturesUserAction : UserAction, UI.Interfaces.Commands.Base.IMenuUserAction
    {
        public RemoveUnMeasuredFeaturesUserAction(IFacade facade)
            : base(facade)
        { }

        protected override Task OnExecute()
        {
            var cmd = new RemoveUnMeasuredFeaturesCommand(this.Facade);
            return cmd.Run();
        }

        public override string MenuTitle => Strings.Remove_All_Unmeasured_Features;
    }
}
