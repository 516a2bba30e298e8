/*
 * Moves a plane toy along its own normal to a given distance from the working frame's origin. Undo
 * restores the distance read when the command was constructed.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class SetDistanceFromOriginAlongNormalCommand : CommandBase
    {
        private readonly PlaneToy planeToy;
        private readonly double newValue;
        private readonly double oldValue;

        public SetDistanceFromOriginAlongNormalCommand(IFacade facade, PlaneToy planeToy, double newValue) : base(facade)
        {
            this.planeToy = planeToy;
            this.newValue = newValue;
            // When the plane reports no distance, oldValue keeps its default of 0, and Undo
            // applies that value.
            if (planeToy.DistanceFromOriginAlongNormal().HasValue)
            {
                oldValue = planeToy.DistanceFromOriginAlongNormal().Value;
            }
        }

        private void SetDistanceFromOriginAlongNormal(PlaneToy toy, double value)
        {
            NUnitVector normal;
            double distance;
            var frame = toy.GetMetrologyBuilding().Converter.WorkingFrameRef;
            // Coefficients are read in the building's working frame. The normal is kept, and the
            // current distance is dropped and replaced by value.
            toy.BoundedPlaneGeom.GetCoefficientsInFrame(frame, out normal, out distance);
            toy.BoundedPlaneGeom.SetFromCoefficientsInFrame(frame, normal, value);

            // This runs for both Do and Undo, so both paths post the change to the toy.
            PostChangesToToy(toy);
        }

        public override string Description { get; set; }

        public override async Task Do()
        {
            SetDistanceFromOriginAlongNormal(planeToy, newValue);
        }

        public override async Task Undo()
        {            
            SetDistanceFromOriginAlongNormal(planeToy, oldValue);
        }
    }
}
