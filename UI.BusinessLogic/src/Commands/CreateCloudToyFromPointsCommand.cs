/*
 * Builds a new cloud toy from points selected in one or more existing clouds, then adds it under
 * the root or under each given parent cubby, recording every addition for undo. When
 * GetSoleInstrument returns an instrument for the source clouds, the result is a measured cloud
 * bound to that instrument, and the points are added as stored. Otherwise the result is a plain
 * cloud, and each selection's points are first mapped through its own cloud-to-world transform.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreateCloudToyFromPointsCommand : CommandWithToyResult<CloudToy>
    {
        public List<Cubby> ParentCubbies { get; set; }
        public List<CloudSelection> PointsToAdd { get; set; }

        public CreateCloudToyFromPointsCommand(IFacade facade, List<CloudSelection> pointsToAdd, List<Cubby> parentCubbies = null) : base(facade)
        {
            PointsToAdd = pointsToAdd;
            ParentCubbies = parentCubbies;
        }

        /// <inheritdoc />
        public override async Task Do()
        {
            var instrument = MetrologyBuildingToy.GetSoleInstrument(PointsToAdd.Select(p => p.CloudToy));

            CloudToy newCloudToy = null;
            if (instrument != null)
            {
                newCloudToy = new MeasuredCloudToy(new CloudDataPoints());
                ((MeasuredCloudToy)newCloudToy).SetInstrument(instrument);
            }
            else
            {
                newCloudToy = new CloudToy(new CloudDataPoints());
            }

            List<NPoint> worldPoints = new List<NPoint>();
            foreach (CloudSelection cloudSelection in PointsToAdd)
            {
                // Each selection uses the transform of its own source cloud, so points taken from
                // differently placed clouds end up in one shared world frame.
                if (instrument == null)
                {
                    NScalingTransform cloudToWorld = cloudSelection.CloudToy.GetCloudToWorldOrIdentity();
                    worldPoints.AddRange(cloudSelection.SelectedPoints.Select(cp => cloudToWorld * cp));
                }
                else
                {

                    // On the instrument path the selected points are added without any transform.
                    worldPoints.AddRange(cloudSelection.SelectedPoints);
                }
            }

            Facade.Building.AddCloudPoints(newCloudToy, worldPoints);

            if(ParentCubbies==null)
            {
                Cubby addToyCubby = Building.AddToy(Building.Root, Strings.Cloud1, newCloudToy);

                AddToUndo(addToyCubby);
            }
            else
            {
                // The same newCloudToy instance is added under every parent, and each resulting
                // cubby gets its own undo entry.
                foreach (var parentCubby in ParentCubbies)
                {
                    Cubby addToyCubby = Building.AddToy(parentCubby, Strings.Cloud1, newCloudToy);

                    AddToUndo(addToyCubby);
                }
            }

            RequestDirtSweep();
        }

        /// <inheritdoc />
        public override string Description { get => Strings.Create_Cloud; set { } }
    }
}
