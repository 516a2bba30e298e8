/*
 * Prompt steps that turn picked CAD components into features, with behavior chosen by a
 * CadExtractionMode delegate read afresh on every use. The mode decides which CAD entities are
 * selectable, how the graphics pane behaves on hover and click, and what marker follows the mouse.
 * In NominalGeometryFromPoints mode each pick adds a point to an ExtractFeaturesUsingPointsModel,
 * and confirming with no selection builds a construction from the model's proxy toy and returns a
 * new step to continue. Other modes create constructions straight from the picks. Mode changes,
 * undo and begin all act on that shared points model, and the generic subclass fixes the mode from
 * its toy type and hands each extracted toy to a callback.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Extracts a set of toys from CAD according to the supplied <paramref name="extractMode"/> and <paramref name="extractFeaturesUsingPointsModel"/>.
    /// </summary>
    public class ExtractFeaturesFromCadStep : SelectionStep
    {
        /// <summary>
        /// Held as a delegate so every property and handler sees the mode selected at the moment of
        /// the call, not the one at construction.
        /// </summary>
        protected readonly Func<CadExtractionMode> _extractMode;
        /// <summary>
        /// Points model for NominalGeometryFromPoints; it stays null until needed, is created
        /// lazily in OnSelected or on a mode change, and is cleared when leaving that mode. Copies
        /// made by OnMakeCopy receive the same instance.
        /// </summary>
        protected ExtractFeaturesUsingPointsModel _extractFeaturesUsingPointsModel;
        public ExtractFeaturesFromCadStep(Func<CadExtractionMode> extractMode, ExtractFeaturesUsingPointsModel extractFeaturesUsingPointsModel = null)
            : base(() => ExtractFeaturesFromCadViewModel.GeneratePromptContent(extractMode()))
        {
            _extractMode = extractMode;
            _extractFeaturesUsingPointsModel = extractFeaturesUsingPointsModel;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new ExtractFeaturesFromCadStep(_extractMode, _extractFeaturesUsingPointsModel);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CADComponent;

        /// <summary>
        /// Hover features start from the base set and are adjusted per mode; modes not listed keep
        /// the base features unchanged.
        /// </summary>
        public override SelectionModeFeatures MouseOverSelectionFeatures
        {
            get
            {
                var features = base.MouseOverSelectionFeatures;
                switch (_extractMode())
                {
                    case CadExtractionMode.CadEdgePoints:
                        features.OnFaceSelectionExtractClosestEdgePoint = 
                            true; //only care about curves on faces not planes as these can be extracted via other modes
                        features.PointSelection = false;
                        break;
                    case CadExtractionMode.CadGeneralSurface:
                        features.GeomExtract = true;
                        features.PointSelection = false;
                        break;
                    case CadExtractionMode.NominalGeometryFromPoints:
                        features.PointSelection = false;
                        features.SelectedPointAndNormalOnCADModelUseExactGeometry = true;
                        break;
                    case CadExtractionMode.CadSurfacePoints:
                        features.PointSelection = false;
                        break;
                    case CadExtractionMode.CadSurface:
                        features.GeomExtract = true;
                        features.GeomExtractSlotSearch = true;
                        features.PointSelection = false;
                        break;
                }
                return features;
            }
        }

        /// <summary>
        /// Click features match the hover ones, except that CadSurfacePoints here also turns on
        /// exact point and normal geometry.
        /// </summary>
        public override SelectionModeFeatures MouseClickSelectionFeatures
        {
            get
            {
                var features = base.MouseClickSelectionFeatures;
                switch (_extractMode())
                {
                    case CadExtractionMode.CadEdgePoints:
                        features.OnFaceSelectionExtractClosestEdgePoint = 
                            true; //only care about curves on faces not planes as these can be extracted via other modes
                        features.PointSelection = false;
                        break;
                    case CadExtractionMode.CadGeneralSurface:
                        features.GeomExtract = true;
                        features.PointSelection = false;
                        break;
                    case CadExtractionMode.NominalGeometryFromPoints:
                        features.PointSelection = false;
                        features.SelectedPointAndNormalOnCADModelUseExactGeometry = true;
                        break;
                    case CadExtractionMode.CadSurfacePoints:
                        features.PointSelection = false;
                        features.SelectedPointAndNormalOnCADModelUseExactGeometry = true;
                        break;
                    case CadExtractionMode.CadSurface:
                        features.GeomExtract = true;
                        features.GeomExtractSlotSearch = true;
                        features.PointSelection = false;
                        break;
                }
                return features;
            }
        }

        protected override bool IsSelectable(CadComponentSelection cadSelection)
        {
            // Face-based modes accept faces only; CadSurface and NominalGeometryFromPoints accept any entity,
            // and unknown modes accept nothing.
            switch (_extractMode())
            {
                case CadExtractionMode.CadSurface:
                case CadExtractionMode.NominalGeometryFromPoints:
                    return true;
                case CadExtractionMode.CadEdgePoints:
                case CadExtractionMode.CadSurfacePoints:
                case CadExtractionMode.CadGeneralSurface:
                    return cadSelection.ComponentInfo.SubEntity.Entity.TypeOfEntity == 
                           CADModelEntity.EntityType.Face;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Without a points model the method does nothing; in points mode it removes a point from
        /// the model it was given, which a copy shares with the step it came from.
        /// </summary>
        protected override async Task OnBegin()
        {
            if (_extractFeaturesUsingPointsModel == null) 
                return;

            if (_extractMode() == CadExtractionMode.NominalGeometryFromPoints)
            {
                _extractFeaturesUsingPointsModel.RemovePoint(Facade, this);
            }
        }

        /// <summary>
        /// Both feature sets are pushed to the graphics pane so a mode switch takes effect at once,
        /// and then the points model is brought in line with the new mode.
        /// </summary>
        public void OnExtractModeChanged()
        {
            var vm = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane;
            vm.MouseOverSelectionModeFeatures = MouseOverSelectionFeatures;
            vm.MouseClickSelectionModeFeatures = MouseClickSelectionFeatures;
            if (_extractMode() == CadExtractionMode.NominalGeometryFromPoints)
            {
                // A fresh model replaces any previous one when entering points mode.
                _extractFeaturesUsingPointsModel = new ExtractFeaturesUsingPointsModel();
            }
            else
            {
                // Leaving points mode cleans up the model and drops it, so later code sees null
                // and creates a new one if needed.
                if(_extractFeaturesUsingPointsModel!= null)
                {
                    _extractFeaturesUsingPointsModel.CleanUp(Facade);
                    _extractFeaturesUsingPointsModel = null;
                }
            }
        }

        /// <summary>
        /// Enter and loiter produce the same mode-dependent marker.
        /// </summary>
        protected override object OnMouseEnter(CadComponentSelection candidate)
        {
            return GenerateMarkerForCadComponent(candidate);
        }
        protected override object OnMouseLoiter(CadComponentSelection candidate)
        {
            return GenerateMarkerForCadComponent(candidate);
        }

        /// <summary>
        /// Besides the base undo, a picked point is removed from the points model when one exists.
        /// </summary>
        protected override void OnUndo()
        {
            base.OnUndo();
            _extractFeaturesUsingPointsModel?.RemovePoint(Facade, this);
        }

        /// <summary>
        /// Extraction repeats after each pick; subclasses override this to stop after one pick or
        /// to repeat only in points mode.
        /// </summary>
        protected override bool RepeatAfterSelection => true;

        protected override async Task<System.Collections.Generic.IEnumerable<IPromptStep>> OnSelected(System.Collections.Generic.List<object> selectedObjects, SelectionSource selectionSource)
        {
            var cads = selectedObjects.Cast<CadComponentSelection>().ToList();
            // In points mode only the first selected component becomes a point, and no
            // construction is made yet.
            if (_extractMode() == CadExtractionMode.NominalGeometryFromPoints)
            {
                if (_extractFeaturesUsingPointsModel == null)
                {
                    _extractFeaturesUsingPointsModel = new ExtractFeaturesUsingPointsModel();
                }

                _extractFeaturesUsingPointsModel.AddPoint(cads.First(), Facade, this);
            }
            else
            {
                // The first feature name comes from the projection plane selector when its
                // next-name control is enabled; otherwise edge-point extraction uses the localized
                // EdgePoint text with the digit 1 appended, and other modes pass null.
                string firstFeatureName = null;
                if (Facade.ProjectionPlaneSelector.DataContext.NextFeatureNameControlIsEnabled)
                {
                    firstFeatureName = Facade.ProjectionPlaneSelector.DataContext.GetNextUniqueFeatureName();
                }
                else if (_extractMode() == CadExtractionMode.CadEdgePoints)
                {
                    firstFeatureName = Localization.Strings.EdgePoint + 1;
                }

                // Constructions created from direct picks are placed under the building root.
                var cmd = new CreateConstructionFromPhysicalToyExtractCommand(Facade, cads.Cast<ICadComponentSelection>().ToList(),
                    Facade.Building.Root, _extractMode(), firstFeatureName);

                await cmd.Run();

                // Nominals of the constructions just created join the ghosting exclusion list,
                // which is copied into the step returned on confirmation.
                ToysToExcludeFromGhosting.AddRange(
                    cmd.NewCubbiesCreated.Select(c => c.Data).OfType<Construction>().Select(c => c.GetNominal()));
            }

            return null;
        }
        /// <summary>
        /// Confirmation only does work in points mode with a proxy toy available; every other case
        /// returns null.
        /// </summary>
        public override async Task<System.Collections.Generic.IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            if (_extractMode() == CadExtractionMode.NominalGeometryFromPoints)
            {
                var toy = _extractFeaturesUsingPointsModel?.ProxyPhysicalToy;
                _extractFeaturesUsingPointsModel?.CleanUp(Facade);

                // The construction built from the proxy toy goes under the root cubby of
                // Facade.Root, not under Building.Root as in direct extraction.
                if (toy != null)
                {
                    // The local copy taken before CleanUp is used, not the model's toy read
                    // after it.
                    var cmd = new CreateConstructionFromPhysicalToyCommand(Facade, Facade.Root.Cubby,
                        toy);
                    await cmd.Run();
                    ToysToExcludeFromGhosting.AddRange(
                        cmd.NewCubbiesCreated.Select(c => c.Data).OfType<Construction>().Select(cons => cons.GetNominal()));

                    // The returned step keeps the same mode delegate but has no points model, so
                    // it starts with no points; it inherits the ghosting exclusions and is flagged
                    // as a copy.
                    var newExtractStep = new ExtractFeaturesFromCadStep(_extractMode);
                    newExtractStep.ToysToExcludeFromGhosting.ReplaceWith(ToysToExcludeFromGhosting);
                    newExtractStep.IsCopy = true;
                    return newExtractStep.Yield();
                }
            }

            return null;
        }

        /// <summary>
        /// Surface modes reuse base.OnMouseEnter, and point modes build a point marker.
        /// Points-from-nominal mode also highlights the hovered entity when it is an edge, and any
        /// other mode gives no marker.
        /// </summary>
        private object GenerateMarkerForCadComponent(CadComponentSelection candidate)
        {
            var extractMode = _extractMode();
            switch (extractMode)
            {
                case CadExtractionMode.CadGeneralSurface:
                case CadExtractionMode.CadSurface:
                    return base.OnMouseEnter(candidate); //hover selection feedback is fine
                case CadExtractionMode.CadEdgePoints:
                case CadExtractionMode.CadSurfacePoints:
                    return CadHelper.GenerateCadMarker(candidate, extractMode, CadLocationType.Point);  //use hover pos as exact
                case CadExtractionMode.NominalGeometryFromPoints:
                    if (candidate.ComponentInfo.SubEntity.Entity.TypeOfEntity == CADModelEntity.EntityType.Edge)
                    {
                        CadHelper.HighlightCad( candidate.ComponentInfo);
                    }
                    return CadHelper.GenerateCadMarker(candidate, CadExtractionMode.NominalGeometryFromPoints, CadLocationType.Point);
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Extracts a set of <typeparamref name="TToy"/> toys from CAD whilst using <see cref="CadExtractionMode.CadSurfacePoints"/> for points and 
    /// <see cref="CadExtractionMode.CadSurface"/> for all other toys. 
    /// For each extracted <typeparamref name="TToy"/> the supplied delegate <paramref name="toyExtracted"/> is run.
    /// </summary>
    public class ExtractFromCADFeatureOfType<TToy> 
        : ExtractFeaturesFromCadStep where TToy : PhysicalToy
    {
        /// <summary>
        /// Callback that turns each extracted toy into a command; a null result means nothing is
        /// run for that toy.
        /// </summary>
        private readonly Func<TToy, Interfaces.Commands.Base.ICommandBase> _toyExtracted;
        private readonly TToy _toyInstance;

        public ExtractFromCADFeatureOfType(
            Func<TToy, Interfaces.Commands.Base.ICommandBase> toyExtracted) 
            : base(()=>typeof(TToy) == typeof(PointToy) 
                       ? CadExtractionMode.CadSurfacePoints 
                       : CadExtractionMode.CadSurface, null)
        {
            _toyExtracted = toyExtracted;
            // A default instance is kept only to read its geometry type in IsSelectable; Activator
            // throws if TToy lacks a public parameterless constructor.
            _toyInstance = Activator.CreateInstance(typeof(TToy)) as TToy;
        }
        protected override IPromptStep OnMakeCopy()
        {
            // The copy gets the same callback, while its default instance is created anew and its
            // points model starts as null.
            return new ExtractFromCADFeatureOfType<TToy>(_toyExtracted);
        }

        /// <summary>
        /// One pick ends this step, unlike the base class.
        /// </summary>
        protected override bool RepeatAfterSelection => false;
        protected override bool IsSelectable(CadComponentSelection cadSelection)
        {
            // A component qualifies when its extracted selection geometry has exactly the runtime
            // type of TToy's default geometry; missing extract results or geometry yield null,
            // which never equals a Type, so the component is rejected.
            return cadSelection.ComponentInfo.SubEntity.Entity.ExtractResults?.SelectionGeometry?.GetType() ==
                   _toyInstance.GetGeometry().GetType();
        }
        protected override async Task<System.Collections.Generic.IEnumerable<IPromptStep>> OnSelected(System.Collections.Generic.List<object> selectedObjects, SelectionSource selectionSource)
        {
            var selectedCadEntities = selectedObjects.Cast<CadComponentSelection>().ToList();

            // Each selected component is extracted with the fixed mode, and a result that is not a
            // TToy throws; commands run one after another, each awaited before the next
            // extraction.
            foreach (var cadSel in selectedCadEntities)
            {
                var toyExtracted = CadHelper.CreatePhysicalToyFromCadExtraction(cadSel, _extractMode()) as TToy;
                if (toyExtracted == null)
                {
                    throw new InvalidOperationException(
                        $"Extracted toy is not of type {typeof(TToy)}");
                }

                var cmd = _toyExtracted(toyExtracted);
                if (cmd != null)
                {
                    await cmd.Run();
                }
            }

            return null;
        }
    }
}
