/*
 * Converts a construction into a point group that takes over its role. The point cubbies in its
 * input bucket move into a new group, and play toys pointing at the construction are repointed to
 * the group. The HUD's active play toy is replaced if it was measuring the construction, and the
 * construction instance is deleted last. Each step is a nested command.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreatePointGroupFromConstructionCommand : CommandWithToyResult<PointGroupToy>
    {
        readonly Construction _construction;

        public CreatePointGroupFromConstructionCommand(IFacade facade, Construction toy)
            : base(facade)
        {
            this._construction = toy;
        }

        public override async Task Do()
        {
            // A null construction makes the command do nothing.
            if (_construction == null)
            {
                return;
            }

            var bucket = _construction.GetInputBucket();
            // Only direct children that are cubbies holding a PointToy are collected.
            var pointCubbies = bucket.Children.Where(child => child is Cubby cubby && cubby.GetToy() is PointToy).Cast<Cubby>().ToList();

            // The group is created under the construction's parent cubby, or under the root when
            // that parent is not a cubby. It gets no play toy and no measurement target, and
            // NewCubbiesCreated[0] is its cubby.
            var pointGroup = (await DoNestedCommand(new CreatePointGroupCommand(Facade, _construction.GetParent() as Cubby, null, setMeasurementTarget: false, addPlayToy: false))).NewCubbiesCreated[0];

            var groupToy = pointGroup.GetToy();
            if (pointCubbies.Any())
            {
                await DoNestedCommand(new MoveCommand(Facade, pointCubbies, groupToy));
            }

            PlayMeasurementTarget newTargetPlayToy = null;
            var playToysForConstruction = Facade.PlayToysManager.ActivePlayList.GetPlayToys().OfType<PlayToyWithData<MetrologyBuildingToy>>();
            foreach (var playToyWithData in playToysForConstruction)
            {
                if (playToyWithData.GetData() == _construction)
                {
                    var cmd = new UpdatePlayToyDataCommand<PlayToyWithData<MetrologyBuildingToy>, MetrologyBuildingToy>(Facade, playToyWithData, (MetrologyBuildingToy)groupToy, false);
                    await DoNestedCommand(cmd);

                    // The first repointed play toy that is a measurement target is kept for the
                    // HUD step below, and later matches are still updated.
                    if (playToyWithData is PlayMeasurementTarget playToyTarget && newTargetPlayToy == null)
                    {
                        newTargetPlayToy = playToyTarget;
                    }
                }
            }

            // in case we just converted the thing the HUD's instrument was pointing towards, replace it with the new PT group
            var activeInstToy = Facade.InstManager.PrimaryHudModel;
            if (activeInstToy != null && activeInstToy.MeasurementController.MeasurementTarget == _construction)
            {
                // If no repointed play toy was a measurement target, null is passed here.
                var cmd = new SetActivePlayToyCommand(Facade, newTargetPlayToy, true);
                await DoNestedCommand(cmd);
            }

            // Deletion comes last, after every reference has been moved off the construction.
            await DoNestedCommand(new DeleteCommand(Facade, _construction.WhoHoldsMe, DeletionMode.DeleteInstance));

            RequestDirtSweep();
        }

        public override string Description
        {
            get => Strings.Convert_Point_Group_to_Feature;
            set { }
        }
    }
}
