/*
 * Command that builds one construction per CAD selection, each from a physical toy extracted in
 * ExtractMode, through the base helper. Each construction that results may be switched to
 * single-point measurement, linked back to its source CADToy and given a temporary CAD marker.
 * Markers added here are remembered in _addedTargets, so Undo can remove them after the base undo.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.Interfaces;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using UI.Interfaces.Graphics;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreateConstructionFromPhysicalToyExtractCommand : CreateConstructionFromPhysicalToyCommandBase
    {
        /// <summary>
        /// Takes effect only in CadSurfacePoints mode, and other modes ignore it.
        /// </summary>
        private readonly bool _setSinglePointMode;
        public List<ICadComponentSelection> CadSelections { get; set; }

        public CadExtractionMode ExtractMode { get; set; }
        /// <summary>
        /// Component infos whose markers were added. As a set, it removes a component picked twice
        /// only once.
        /// </summary>
        private HashSet<SelectedObCADModelInfo> _addedTargets = new HashSet<SelectedObCADModelInfo>();
        public bool CreateMarker { get; set; }

        public CreateConstructionFromPhysicalToyExtractCommand(IFacade facade,
            List<ICadComponentSelection> cadSelections, Cubby parentCubby, CadExtractionMode extractMode,
            string customName = null, Cubby refParentCubby = null, int index = -1, bool isGuidePoint = false, bool projectToCloud = false, bool createMarker = false, bool useProjPlane = true, bool setSinglePointMode = false) :
            base(facade, parentCubby, customName, refParentCubby, index, isGuidePoint, projectToCloud, useProjPlane)
        {
            CadSelections = cadSelections;
            ExtractMode = extractMode;
            CreateMarker = createMarker;
            _setSinglePointMode = setSinglePointMode;
        }

        public override async Task Do()
        {
            foreach (var cadSelection in CadSelections)
            {
                // If extraction gives a null toy, no construction is made and this selection adds
                // nothing.
                var physToy = CadHelper.CreatePhysicalToyFromCadExtraction(cadSelection, ExtractMode);
                var newConstruction = await CreateConstructionForPhysicalToy(physToy);
                if (newConstruction != null)
                {
                    if (ExtractMode == CadExtractionMode.CadSurfacePoints && _setSinglePointMode)
                    {
                        await DoNestedCommand(new SetConstructionMethodCommand(Facade,
                            newConstruction.Yield(), ConstructionMethod.SinglePoint));
                    }

                    // Feature toys keep a reference to the CADToy of the selected component, or
                    // null if its object exposes none.
                    if (physToy is CADFeatureToy cadFeatureToy)
                    {
                        var selectedCad = cadSelection.ComponentInfo;
                        cadFeatureToy.SetCADToy((selectedCad.Ob as IExposeToy)?.GetToy() as CADToy);
                    }

                    if (CreateMarker)
                    {
                        // The marker is added to the CAD at once, but it is attached to the
                        // construction's view model only when that view model is wrapped, through
                        // the callback.
                        var mark = CadHelper.GenerateCadMarker(cadSelection, ExtractMode, CadLocationType.Point);
                        CadHelper.AddTargetToCad(mark);

                        Facade.OnToyWrapped(newConstruction, toyVm =>
                        {
                            if (toyVm is UI.BusinessLogic.ViewModels.Toys.IConstructionToyVmBase vm)
                                vm.TemporaryCadMarker = mark;
                        });
                        _addedTargets.Add(cadSelection.ComponentInfo);
                    }
                }
            }

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // The base undo runs first, then the markers are removed. Clearing the set keeps a
            // later Undo from removing them again.
            await base.Undo();

            foreach (var addedTarget in _addedTargets)
            {
                CadHelper.RemoveTarget(addedTarget);
            }

            _addedTargets.Clear();
        }

        public override string Description { get => Strings.Extract_Features_from_CAD; set { } }
    }
}
