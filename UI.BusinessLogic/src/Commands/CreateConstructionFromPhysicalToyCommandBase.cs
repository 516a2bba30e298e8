/*
 * Shared base for commands that wrap a physical toy, used as the nominal, in a new construction.
 * CreateConstructionForPhysicalToy picks a construction behavior and runs a nested
 * CreateConstructionCommand in ParentCubby. It then sets up the result: an optional cloud input
 * copy, the slot type, the nominal's name and geometry, and an optional copy into
 * ReferenceParentCubby. The constructor only stores options. Subclasses call the helper from Do,
 * once per toy, and read the return value or NewConstruction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.BusinessLogic.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public abstract class CreateConstructionFromPhysicalToyCommandBase : CommandWithCubbyResultsBase
    {
        public Cubby ParentCubby { get; set; }
        public Cubby ReferenceParentCubby { get; set; }
        public int Index { get; }
        public string CustomName { get; set; }
        public Construction NewConstruction { get; set; }
        public bool IsGuidePoint { get; set; }
        public bool ProjectToCloud { get; }
        public bool UseProjPlane { get; set; }

        public CreateConstructionFromPhysicalToyCommandBase(IFacade facade,
            Cubby parentCubby, string customName = null, Cubby refParentCubby = null, int index = -1, bool isGuidePoint = false, bool projectToCloud = false, bool useProjPlane = true) : base(facade)
        {
            UseProjPlane = useProjPlane;
            ParentCubby = parentCubby;
            CustomName = customName;
            ReferenceParentCubby = refParentCubby;
            Index = index;
            IsGuidePoint = isGuidePoint;
            ProjectToCloud = projectToCloud;
        }

        protected async Task<Construction> CreateConstructionForPhysicalToy(PhysicalToy physToy)
        {
            if (physToy == null)
            {
                return null;
            }

            // The toy is flagged as CAD-extracted whether or not a construction results.
            physToy.WasExtractedFromCad = true;

            // Guide points always get GuidePointBehavior, and other toys get the default behavior
            // the metrology building makes from the toy.
            var constrBehavior = IsGuidePoint ? new GuidePointBehavior() as ConstructionBehavior
                          : MetrologyBuilding.MakeDefaultConstructionBehaviorFromPhysicalToy(physToy);

            // Automatic nominal extraction is switched off, since this method sets the nominal
            // itself from physToy.
            if (constrBehavior is GeometryBehavior gb && gb.Settings is GeometryConstructionBehaviorSettings settings)
            {
                settings.AttemptAutoNominalExtract = false;
            }

            var cloudBundles = Facade.Building.GetCloudBundlesThatAreNotNestedUnderCloudBundles();
            // Cloud input is used only when exactly one top-level cloud bundle exists, the toy is
            // not a guide point and ProjectToCloud was requested. The projection plane is then
            // switched off, and because UseProjPlane is a property the change persists for later
            // calls on the same command.
            var usingCloudInput = cloudBundles.Count == 1 && !IsGuidePoint && ProjectToCloud;
            if (usingCloudInput)
            {
                UseProjPlane = false;
            }

            // With no CustomName, the name is the behavior's DescriptiveName plus "1": a
            // DescriptiveName of "Circle" gives "Circle1".
            var createCmd = new CreateConstructionCommand(Facade,
                constrBehavior, !IsGuidePoint, ParentCubby, null, false, CustomName ?? $"{constrBehavior.DescriptiveName}1", UseProjPlane, true) { Index = Index };

            await DoNestedCommand(createCmd);

            var newCubby = createCmd.FirstNewCubbyCreated;
            NewConstruction = newCubby.GetToy() as Construction;
            if (NewConstruction != null)
            {
                // If we are using an input cloud, then copy it into the construction's planning input natures
                if (usingCloudInput)
                {
                    // The cubbies that hold the cloud bundles are copied into the construction's
                    // input bucket.
                    var parents = cloudBundles.Select(c => c.GetFirstHolderOfMe()).ToList();
                    var copyCmd = new CopyCommand(Facade, parents, NewConstruction.GetInputBucket(), false);
                    await DoNestedCommand(copyCmd);
                }

                // Slot constructions take their slot type from the nominal geometry, which is cast
                // to Slot here.
                if (NewConstruction.Behavior is SlotBehavior slotBehavior)
                {
                    // Make slot behavior slot type match this slot
                    slotBehavior.TypedSettings.SlotType = ((Slot)physToy.GetGeometry())
                        .SlotType;
                }

                // Set the nominal (make sure to rename the nominal object to the name of the construction + "Nominal")
                physToy.Name = $"{NewConstruction.Name}{Strings._Nominal}";
                // Plane nominals are recentred within their bounding points before being set.
                if (physToy is PlaneToy planeToy)
                {
                    planeToy.BoundedPlaneGeom.CenterPlaneWithinBoundingPoints();
                }
                NewConstruction.SetNominal(physToy);

                // This runs only after the nominal and settings are in place, so the cubby copied
                // under ReferenceParentCubby is the configured construction.
                if (ReferenceParentCubby != null)
                {
                    // Move the construction to the references cubby
                    var refMoveCmd = new CopyCommand(Facade, new List<Cubby>() { newCubby },
                        ReferenceParentCubby.GetToy(), false);
                    await DoNestedCommand(refMoveCmd);
                }
            }

            // Null when physToy is null or the new cubby's toy is not a Construction.
            return NewConstruction;
        }
    }
}
