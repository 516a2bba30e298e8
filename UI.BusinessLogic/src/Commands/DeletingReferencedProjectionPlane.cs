/*
 * Warns the user when planes being deleted are still used as projection planes by constructions
 * that are not deleted with them. Do runs the check. The check collects those constructions and
 * drops any that are themselves in the deletion list. It publishes a notification toast when some
 * remain. Undo does nothing.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Commands
{
    public class DeletingReferencedProjectionPlane : CommandBase
    {
        /// <summary>
        /// Filled by the check with the constructions that keep referencing a deleted plane.
        /// </summary>
        public List<Construction> ConstructionsUsingPlanesToBeDeleted { get; set; }

        /// <summary>
        /// True when at least one such construction remains after the last check.
        /// </summary>
        public bool ShouldShowToast { get; private set; }

        public DeletingReferencedProjectionPlane(IFacade facade, List<Toy> toysToBeDeleted) : base(facade)
        {
            ToysToBeDeleted = toysToBeDeleted;
        }

        /// <summary>
        /// When this is null, the check returns at once and leaves the list and toast flag as they
        /// were.
        /// </summary>
        public List<Toy> ToysToBeDeleted { get; }

        public override string Description { get; set; } = Strings.Delete_Projection_Plane_s_;

        /// <summary>
        /// Checks if the planes being deleted are used as projection planes by constructions
        /// that remain, and if so shows a toast to inform the user
        /// </summary>
        public async void CheckIfProjectionPlaneToBeDeleted()
        {
            if (ToysToBeDeleted == null)
            {
                return;
            }

            List<PlaneToy> planeToysTobeDeleted = ToysToBeDeleted.OfType<PlaneToy>().ToList();
            ConstructionsUsingPlanesToBeDeleted = planeToysTobeDeleted.GetConstructionsUsingProjectionPlane(Facade).ToList();

            // A construction deleted together with its plane is removed from the list, so it does
            // not count toward the toast.
            foreach(Construction construction in ToysToBeDeleted.OfType<Construction>())
            {
                if (ConstructionsUsingPlanesToBeDeleted.Contains(construction))
                {
                    ConstructionsUsingPlanesToBeDeleted.Remove(construction);
                }

            }

            ShouldShowToast = ConstructionsUsingPlanesToBeDeleted.Any();

            if (ShouldShowToast)
            {
                // Exactly one remaining construction selects the singular title and message; two
                // or more select the plural ones.
                var toastPayload = new ShowToastPayload
                {
                    ToastTitle = ConstructionsUsingPlanesToBeDeleted.Count == 1 ? Strings.Deleted_Projection_Plane : Strings.Deleted_Projection_Planes,
                    ToastMessage = ConstructionsUsingPlanesToBeDeleted.Count == 1 ?
                        Strings.Projection_plane_deleted_ :
                        Strings.Projection_planes_deleted_,
                    Severity = ToastSeverity.Notification
                };

                GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(toastPayload);
            }
        }

        public override async Task Do()
        {
            CheckIfProjectionPlaneToBeDeleted();
        }

        public override async Task Undo()
        {
        }
    }
}
