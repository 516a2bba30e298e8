/*
 * Creates a mesh in one of two ways, chosen by whether Control is held. With Control, the command
 * runs at once on the current selection, and the new mesh is shown in the property panel, which is
 * opened first if absent. Without Control, a three-step prompt workflow creates the mesh, shows
 * its properties and then lets the user add inputs to its bucket. Both paths use the next unique
 * feature name only when the measurement manager's name control is enabled; otherwise they pass
 * null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Injection;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddMeshMakerUserAction : SubscribingUserAction
    {
        public override string MenuTitle => Strings.Create_Mesh;
        public override string IconResource => "MeshIcon";
        public override string Tooltip => Strings.CreateMeshTooltip;

        protected override Subscriptions Subscription => Subscriptions.Prompting;

        protected override async Task OnExecute()
        {
            var measurementManager = Facade.ProjectionPlaneSelector.DataContext;
            // Tests never consult the keyboard helper, so they always take the prompting path.
            bool withCtrl = !Globals.InUnitTest && IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Control);
            // The selected cubbies are passed only on the Control path; the prompting path passes
            // null and collects inputs through the workflow.
            var createMeshCommand = new CreateMeshCommand(Facade, measurementManager.NextFeatureNameControlIsEnabled ? measurementManager.GetNextUniqueFeatureName() : null, withCtrl ? Facade.SelectionManager.SelectedCubbies : null);

            if (withCtrl)
            {
                await createMeshCommand.Run();

                // Opening the property map here gives the wrapped-toy callback below a panel to
                // load into.
                if (Facade.PropertyPanelViewModel == null)
                    UserAction.Injector.GetInstance<IWorkspaceManager>().OpenPanel(Interfaces.Managers.PaneType.PropertyMap);

                // The callback runs once the new toy has a view model. The null-conditional still
                // guards against a panel that is not available at that point.
                Facade.OnToyWrapped(createMeshCommand.NewToy, vm =>
                {
                    Facade.PropertyPanelViewModel?.LoadItems(vm.Yield());
                });
            }
            else
            {
                var constructionHolder = new ToyHolder<MeshMaker>();
                var toyList = new AddToyStep<MeshMaker>(() => createMeshCommand, constructionHolder);
                var viewProp = new ShowToyPropertiesStep(() => constructionHolder.Toy.Yield());
                // The input step receives a list with a single element, the mesh maker's input
                // bucket.
                var addInputs = new AddToMeshMakerInputBucketStep(() => new List<Toy>() { constructionHolder.Toy.GetInputBucket() });
                var steps = new List<IPromptStep>()
                {
                    toyList,
                    viewProp,
                    addInputs
                };

                Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => MenuTitle));
            }
        }
    }
}
