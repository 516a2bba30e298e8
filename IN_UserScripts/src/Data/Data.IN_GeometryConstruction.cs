/*
 * Script wrapper for geometry constructions that adds a vector-group switch and a projection
 * plane. Setting the plane runs a SetProjectionPlaneCommand against this construction's toy, waits
 * for changes and logs the outcome.
 */
using System;
using IN_UserScripts.Actions;
using IN_UserScripts.Data.Base;
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using static IN_UserScripts.Data.Base.ScriptableObject;

namespace IN_UserScripts.Data
{
    public class IN_GeometryConstruction : IN_ConstructionBase<GeometryConstructionToyViewModel>
    {
        public IN_GeometryConstruction(GeometryConstructionToyViewModel toy) : base(toy)
        {
        }

        /// <summary>
        /// Ensure that a vector group is created for this construction.
        /// </summary>
        [Parameter("Create a vector group for this item")]
        public bool MakeVectorGroup
        {
            // Reads false when there is no view model or its display value is unset, and writes
            // are ignored without a view model.
            get => ViewModel?.MakeVectorGroup.DisplayValue.GetValueOrDefault()??false;
            set
            {
                if (ViewModel != null)
                    ViewModel.MakeVectorGroup.DisplayValue = value;
            }
        }

        /// <summary>
        /// Gets and sets the plane vm.
        /// </summary>
        [Parameter("Projection plane for this item")]
        public IN_Plane ProjectionPlane
        {
            get
            {
                // Yields null if the factory returns a wrapper that is not an IN_Plane.
                return ObjectFactory.Wrap(ViewModel.ProjectionPlaneVm) as IN_Plane;
            }
            set
            {
                // Assignments whose wrapped object is not a PlaneToyViewModel, including null,
                // return without changing anything.
                if (!(value?.Object is PlaneToyViewModel planeVm)) return;
                var cmd = new SetProjectionPlaneCommand(Facade,
                    planeVm.Toy,
                    ViewModel.Toy.Yield());

                cmd.Run();
                // The command's LastResult is read only after WaitForChanges returns, and on
                // failure its LastException goes to the error log.
                WaitForChanges();
                if (!cmd.LastResult)
                {
                    ScriptLogger.Error($"Unable to set projection plane '{planeVm.Name.BindableText}' for {ViewModel.Name.BindableText}", cmd.LastException);
                }
                else
                {
                    ScriptLogger.Log($"Set projection plane '{planeVm.Name.BindableText}' for {ViewModel.Name.BindableText}");
                }
            }
        }
    }
}
