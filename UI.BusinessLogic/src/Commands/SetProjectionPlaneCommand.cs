/*
 * Sets the single input plane of a list of constructions to one plane and, on Undo, resynchronizes
 * each construction back to the plane it had before. The new plane is held through a helper that
 * remembers which role the plane plays in the construction that makes it. Do therefore uses that
 * construction's current toy for the role. Before the first change, one mapping per construction
 * snapshots its old plane and the plane's maker, and Undo asks each mapping to sync after a dirt
 * sweep. A second mapping type instead resolves a construction's current actual plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{

    public class SetProjectionPlaneCommand : CommandBase
    {
        private readonly IList<Construction> _toys; 
        private readonly ConstructionHelper<PlaneToy> _newProjectionPlane;

        public List<IMapProjectionPlane> ProjectionPlaneMappings { get; set; }
        public override string Description { get; set; } = Strings.Set_Projection_Plane;

        private BakeBehaviorCommand _bakeBehaviorCommand;

        public SetProjectionPlaneCommand(IFacade facade, PlaneToy newProjectionPlane, IEnumerable<Construction> toys) : base(facade)
        {
            var toysAsList = toys as IList<Construction> ?? toys.ToList();
            // The list is expected to hold no null entries; this is checked here rather than in Do
            // or Undo.
            this.Assert(toysAsList.All(t => t != null));

            _toys = toysAsList;
            _newProjectionPlane = new ConstructionHelper<PlaneToy>(newProjectionPlane);
        }

        /// <summary>
        /// An empty list makes the command non-undoable.
        /// </summary>
        protected override bool Undoable => _toys != null && _toys.Any();

        public override async Task Do()
        {
            // When no construction has an input plane and the new plane resolves to null there is
            // nothing to do, and LastResult reports that.
            if (_toys.All(t => t.GetSingleInputPlane() == null) && _newProjectionPlane.Current == null)
            {
                LastResult = false;
                return;
            }

            // Mappings are built only on the first Do, unless a caller supplies them, so a
            // repeated Do keeps the snapshot of the planes as they first were.
            if (ProjectionPlaneMappings == null)
            {
                ProjectionPlaneMappings = ProjectionPlaneMapping.GetProjectionPlaneMappings(_toys);
            }
            // The plane is resolved once, and the same toy is given to every construction and used
            // for the bake lookup.
            var saved = _newProjectionPlane.Current;
            _toys.ForEach(t => t.SetSingleInputPlane(saved));

            _bakeBehaviorCommand = CommandHelper.GetBakeBehaviorCommandForAutoFeatureBehavior(saved, Facade);
            if (_bakeBehaviorCommand != null)
            {
                await DoNestedCommand(_bakeBehaviorCommand);
            }

            RequestDirtSweep();
        }


        public override async Task Undo()
        {
            var setCorrectly = true;
            // Each mapping syncs its own construction; setCorrectly ends false if any mapping
            // reports that its plane did not match after syncing.
            foreach (var projectionPlaneMapping in ProjectionPlaneMappings)
            {
                await projectionPlaneMapping.SyncProjectionPlane(Facade);
                if (setCorrectly)
                {
                    if (!projectionPlaneMapping.ProjectionPlanesSynced)
                    {
                        setCorrectly = false;
                    }
                }
            }
            
            // The bake is undone after the planes have been restored.
            if (_bakeBehaviorCommand != null)
            {
                await _bakeBehaviorCommand.Undo();
            }

            _toys.All(t => t.GetSingleInputPlane() == null);
            RequestDirtSweep();
        }
    }

    /// <summary>
    /// Holds a plane toy weakly, together with the role it plays in the construction that makes it.
    /// The current toy for that role can then be found later without keeping either object alive.
    /// </summary>
    public class ConstructionHelper<TToy> where TToy : PhysicalToy
    {
        private WeakReference<Construction> _construction;
        private readonly bool _isActual;
        private readonly bool _isNominal;
        private readonly bool _isComputedNominal;

        private readonly WeakReference<TToy> _originalPlane;

        public ConstructionHelper(TToy plane)
        {
            _originalPlane = new WeakReference<TToy>(plane);
            var construction = (plane as MetrologyBuildingToy)?.GetConstructionWhoMakesMe();
            _construction = new WeakReference<Construction>(construction);
            // Roles are compared by reference when the helper is made; Current treats a plane that
            // matches none of them like the computed nominal.
            _isActual = plane == construction?.GetActual();
            _isNominal = plane == construction?.GetNominal();
            _isComputedNominal = plane == construction?.GetComputedNominal();
        }

        public TToy Current
        {
            get
            {
                if (_construction.TryGetTarget(out var construction))
                {
                    // Actual is checked before nominal, so a toy that is both resolves as actual.
                    if (_isActual)
                    {
                        return construction.GetActual() as TToy;
                    }

                    if (_isNominal)
                    {
                        return construction.GetNominal() as TToy;
                    }

                    return construction.GetComputedNominal() as TToy;
                }

                // With no making construction, or once that construction has been collected, the
                // original plane is returned, or null if it too has been collected.
                TToy plane;
                _originalPlane.TryGetTarget(out plane);
                return plane;
            }
        }
    }

    /// <summary>
    /// Snapshot of one construction's projection plane and of the construction that makes that
    /// plane, taken before the plane is changed.
    /// </summary>
    public class ProjectionPlaneMapping : IMapProjectionPlane
    {
        private PlaneToy ProjectionPlane { get; }
        private Construction ConstructionThatMakesProjectionPlane { get; }
        private Construction ConstructionBeingProjected { get; }

        public ProjectionPlaneMapping(Construction constructionBeingProjected)
        {
            ProjectionPlane = constructionBeingProjected.GetSingleInputPlaneToy();
            // A non-null plane that is not a MetrologyBuildingToy makes this cast throw; a null
            // plane leaves the maker null.
            ConstructionThatMakesProjectionPlane = ((MetrologyBuildingToy)ProjectionPlane)?.GetConstructionWhoMakesMe();
            ConstructionBeingProjected = constructionBeingProjected;
        }

        public async Task<PlaneToy> SyncProjectionPlane(IFacade facade)
        {
            // Sweeping and then waiting for the building change queue means the maker's actual
            // plane reflects any rebuild before it is compared.
            await facade.DemandDirtSweep();
            await facade.WaitForBuildingChangeQueueToCatchUp();

            var currentProjectionPlane = ConstructionBeingProjected.GetSingleInputPlaneToy();

            // When the old plane came from a construction, the target is that construction's
            // current actual rather than the stored toy; otherwise the stored plane toy is used.
            if (ConstructionThatMakesProjectionPlane != null)
            {
                var constructionThatMakesProjectionPlaneActual = ConstructionThatMakesProjectionPlane.GetActual() as PlaneToy;
                CheckAndSetProjectionPlane(constructionThatMakesProjectionPlaneActual, currentProjectionPlane, facade);
            }
            else
            {
                CheckAndSetProjectionPlane(ProjectionPlane, currentProjectionPlane, facade);
            }

            return ConstructionBeingProjected.GetSingleInputPlaneToy();
        }

        private void CheckAndSetProjectionPlane(PlaneToy desiredPlaneToy, PlaneToy currentPlaneToy, IFacade facade)
        {
            if (desiredPlaneToy != currentPlaneToy)
            {
                ConstructionBeingProjected.SetSingleInputPlane(desiredPlaneToy);
            }

            // Records whether the plane read back equals the desired one, including when no write
            // was needed.
            ProjectionPlanesSynced = ConstructionBeingProjected.GetSingleInputPlaneToy() == desiredPlaneToy;
        }

        public bool ProjectionPlanesSynced { get; set; }

        /// <summary>
        /// Builds one mapping per construction, in input order.
        /// </summary>
        public static List<IMapProjectionPlane> GetProjectionPlaneMappings(IEnumerable<Construction> toys)
        {
            var projectionPlaneMappings = new List<IMapProjectionPlane>();

            foreach (var construction in toys)
            {
                projectionPlaneMappings.Add(new ProjectionPlaneMapping(construction));
            }

            return projectionPlaneMappings;
        }
    }

    /// <summary>
    /// Resolves the current actual plane of a construction that holds one, returning the plane
    /// itself rather than restoring another construction's input.
    /// </summary>
    public class PlaneMapping : IMapProjectionPlane
    {
        private Construction ConstructionHoldingPlane { get;  }
        
        public PlaneMapping(Construction constructionHoldingPlane)
        {
            ConstructionHoldingPlane = constructionHoldingPlane;
        }

        public async Task<PlaneToy> SyncProjectionPlane(IFacade facade)
        {
            await facade.DemandDirtSweep();
            await facade.WaitForBuildingChangeQueueToCatchUp();

            var constructionActual = ConstructionHoldingPlane.GetActual() as PlaneToy;

            if (constructionActual != null)
            {
                // This method only ever sets the flag to true; a missing actual leaves the flag at
                // its previous value.
                ProjectionPlanesSynced = true;
            }

            return constructionActual;
        }

        public bool ProjectionPlanesSynced { get; set; }

        public static List<IMapProjectionPlane> GetProjectionPlaneMappings(IEnumerable<Construction> toys)
        {
            var projectionPlaneMappings = new List<IMapProjectionPlane>();

            foreach (var construction in toys)
            {
                projectionPlaneMappings.Add(new PlaneMapping(construction));
            }

            return projectionPlaneMappings;
        }
    }
}
