/*
 * Lets the user pick toys or CAD geometry that reduce to a point, and creates a point offset from
 * each pick. While the user hovers, a half-transparent preview point sits at the reduced point,
 * shifted by the view model's signed distance along the chosen direction. A click turns the
 * preview's position into either a point inside a shared point group or a point construction whose
 * nominal is taken from the preview. RepeatAfterSelection keeps the step prompting, and copies of
 * the step share the preview and the group. All commands made for one pick are gathered into one
 * MultiCommand that is marked as already done before it is run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Geometry;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Prompting;
using UI.Interfaces.Data;
using System.Drawing;
using GARSALIA.Core;
using GARSALIA.Graphics;
using UI.Interfaces.Commands.Base;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class MakeOffsetPointFromSelectionStep : SelectionStep
    {
        #region Private members

        /// <summary>
        /// Supplies the direction mode, point mode and signed offset distance, and receives the
        /// highlighted name that OnSelected uses to name what it creates.
        /// </summary>
        private readonly CreateOffsetPointsViewModel _vm;
        /// <summary>
        /// Group that receives new points in Points mode. It is created on the first pick and reset
        /// to null when that creation is undone, through the GenericCommand in OnSelected.
        /// </summary>
        private PointGroupToy _pointGroupToyForNewPoints;
        private IToyViewModel _offsetPreviewPointVm;
        /// <summary>
        /// Preview toy, built once in OnBegin. Its Point is the position that OnSelected turns into
        /// the new point or nominal.
        /// </summary>
        private PointToy _previewPoint;

        #endregion

        public MakeOffsetPointFromSelectionStep(CreateOffsetPointsViewModel vm) : base(() => Strings.OffsetPointsPrompt)
        {
            _vm = vm;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy shares the preview toy, its view model and the point group, so repeated
            // prompting reuses one preview and keeps filling the same group.
            var step = new MakeOffsetPointFromSelectionStep(_vm);
            step.ToysToExcludeFromGhosting.AddRange(ToysToExcludeFromGhosting);
            step._pointGroupToyForNewPoints = _pointGroupToyForNewPoints;
            step._previewPoint = _previewPoint;
            step._offsetPreviewPointVm = _offsetPreviewPointVm;

            return step;
        }

        protected override void OnCleanup()
        {
            // Removes the preview's graphics and its ghosting exclusion. Points and nominals added
            // to the exclusion list in OnSelected stay in it.
            Facade.GraphicsPaneMgr.RemoveGraphicsForObjects(_offsetPreviewPointVm.Yield());
            ToysToExcludeFromGhosting.Remove(_previewPoint);
            base.OnCleanup();
        }

        protected override Task OnBegin()
        {
            // The preview is built only when it is missing, so a copy that already holds one does
            // not make a second. It is white at alpha 128 of 255, starts hidden, cannot be
            // selected and is drawn highlighted.
            if (_previewPoint == null)
            {
                _previewPoint = new PointToy() {ObjectColor = Color.FromArgb(128, 255, 255, 255) };
                _offsetPreviewPointVm = ToyViewModelFactory.CreateNewToyVm(_previewPoint, Facade);
                _offsetPreviewPointVm.VisibilityState = VisibilityState.Hidden;
                _offsetPreviewPointVm.IsSelectable = false;
                _offsetPreviewPointVm.IsGraphicallyHighlighted = true;
                ToysToExcludeFromGhosting.Add(_previewPoint);
            }
            return base.OnBegin();
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object | SelectionManager.SelectionModes.CADComponent;
        /// <summary>
        /// Geometry extraction with slot search is switched on for both hover and click. The CAD
        /// overloads below read the extracted SelectionGeometry.
        /// </summary>
        public override SelectionModeFeatures MouseOverSelectionFeatures
        {
            get
            {
                var features = base.MouseOverSelectionFeatures;
                features.GeomExtract = true;
                features.GeomExtractSlotSearch = true;
                return features;
            }
        }

        public override SelectionModeFeatures MouseClickSelectionFeatures
        {
            get
            {
                var features = base.MouseClickSelectionFeatures;
                features.GeomExtract = true;
                features.GeomExtractSlotSearch = true;
                return features;
            }
        }

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors =>
            AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;


        /// <summary>
        /// Keeps the step prompting after each pick, so several offset points can be made in a row.
        /// </summary>
        protected override bool RepeatAfterSelection => true;

        /// <summary>
        /// Accepts only a valid PhysicalToy that reduces to a point. In FromSelection mode the toy
        /// must also supply a direction, because UpdateOffsetPreviewPoint offsets along that
        /// direction.
        /// </summary>
        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            if (!(toyVmCandidate.GetToy() is PhysicalToy pt))
                return false;

            if (!pt.Valid)
                return false;
            
            if (!(pt is IPointReducible ptRed))
                return false;

            //if the mode is from selection, we need to find a pt and a direction
            if (_vm.OffsetDirectionMode == CreateOffsetPointsViewModel.OffsetDirectionModes.FromSelection &&
                !(pt is IDirection))
                return false;

            return true;
        }

        protected override void OnMouseEnter(IToyViewModel toyViewModel)
        {
            // The pre-selection transform can turn one hovered toy into several candidates. The
            // preview shows only when exactly one valid physical toy remains; zero or two
            // candidates hide it.
            var toys = AmbiguityResolver.PreSelectionTransformer(toyViewModel.GetToy(), Facade).Where(t => t is PhysicalToy pt && pt.Valid).ToList();
            if (toys.Count == 1)
            {
                UpdateOffsetPreviewPoint((PhysicalToy)toys[0], toys[0].Name);
            }
            else
            {
                UpdateOffsetPreviewPoint(null, string.Empty);
            }
        }

        protected override void OnMouseLeave(IToyViewModel tvm)
        {
            UpdateOffsetPreviewPoint(null, string.Empty);
        }

        #region CAD

        protected override bool IsSelectable(CadComponentSelection cadSelection)
        {
            // ExtractResults may be null. The null geometry that results fails the IPointReducible
            // test below, because "is" returns false for null.
            var selGeom = cadSelection.ComponentInfo.SubEntity.Entity.ExtractResults?.SelectionGeometry;

            //geom must be reducible to a point
            if (!(selGeom is IPointReducible))
                return false;

            //if the mode is from selection, we need to find a pt and a direction
            if (_vm.OffsetDirectionMode == CreateOffsetPointsViewModel.OffsetDirectionModes.FromSelection &&
                !(selGeom is IDirection))
                return false;

            return true;
        }

        protected override object OnMouseEnter(CadComponentSelection candidate)
        {
            // Wraps the extracted geometry in a physical toy so CAD hovers share the preview path
            // with ordinary toys. The label is the owning CAD toy's name, or the generic CAD
            // string, followed by the geometry's descriptive name.
            var ptReducibleToy = MetrologyBuilding.MakePhysicalToyFromGeometryBase(candidate.ComponentInfo.SubEntity.Entity.ExtractResults.SelectionGeometry);

            var cadName = ((SelectedObInfo) candidate.ComponentInfo).Ob is CadToyViewModel cadVm ? cadVm.Toy.Name : Strings.CAD;
            UpdateOffsetPreviewPoint(ptReducibleToy, $"{cadName} ({ptReducibleToy.DescriptiveName})");

            return candidate;
        }

        protected override void OnMouseLeave(CadComponentSelection cadInfo)
        {
            UpdateOffsetPreviewPoint(null, string.Empty);
        }

        #endregion

        /// <summary>
        /// Shared by every hover, leave and pick handler. The name goes to the view model even when
        /// it is empty. A null toy only hides the preview and leaves its last position in place.
        /// </summary>
        private void UpdateOffsetPreviewPoint(PhysicalToy ptReducibleToy, string name)
        {
            _vm.HighlightedToyName = name;

            if (ptReducibleToy == null)
            {
                _offsetPreviewPointVm.VisibilityState = VisibilityState.Hidden;
            }
            else
            {
                // Starts from the reduced point and adds the direction times the signed distance.
                // For example, point (10,0,0) in AlongX mode, with a working-frame X axis of
                // (1,0,0) and a distance of -2, gives (8,0,0); the sign of the distance chooses
                // the side. A mode not listed leaves the point unshifted.
                _previewPoint.Point = ptReducibleToy.GetReduciblePoint();
                switch (_vm.OffsetDirectionMode)
                {
                    case CreateOffsetPointsViewModel.OffsetDirectionModes.FromSelection:
                        _previewPoint.Point += (NVector) ((IDirection) ptReducibleToy).GetDirection() * _vm.SignedOffsetDistanceInBuilding;
                        break;
                    case CreateOffsetPointsViewModel.OffsetDirectionModes.AlongX:
                        _previewPoint.Point += (NVector)Facade.Building.Converter.WorkingFrameToy.Frame.GetXAxis() * _vm.SignedOffsetDistanceInBuilding;
                        break;
                    case CreateOffsetPointsViewModel.OffsetDirectionModes.AlongY:
                        _previewPoint.Point += (NVector)Facade.Building.Converter.WorkingFrameToy.Frame.GetYAxis() * _vm.SignedOffsetDistanceInBuilding;
                        break;
                    case CreateOffsetPointsViewModel.OffsetDirectionModes.AlongZ:
                        _previewPoint.Point += (NVector)Facade.Building.Converter.WorkingFrameToy.Frame.GetZAxis() * _vm.SignedOffsetDistanceInBuilding;
                        break;
                }
                _offsetPreviewPointVm.VisibilityState = VisibilityState.Visible;
            }

            // The redraw is requested in both branches, so hiding the preview is drawn too.
            Facade.RequestGraphicsUpdateForObjects(_offsetPreviewPointVm.Yield());
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var multiCmd = new MultiCommand(Facade);

            if (_vm.OffsetPointMode == CreateOffsetPointsViewModel.OffsetPointModes.Points)
            {
                // The group is created only on the first Points-mode pick. The GenericCommand
                // stores the group in the field on Do and clears it on Undo, so after undoing that
                // pick the next pick creates a new group.
                if (_pointGroupToyForNewPoints == null)
                {
                    var makePtGrpCmd = new CreatePointGroupCommand(Facade)
                    {
                        Name= Strings.Offset_Points
                    };
                    await makePtGrpCmd.Do();
                    multiCmd.Commands.Add(makePtGrpCmd);

                    var genericCmd = new GenericCommand(Facade)
                    {
                        OnDo = () =>
                        {
                            _pointGroupToyForNewPoints = makePtGrpCmd.NewToy;
                            return null;
                        },
                        OnUndo = () =>
                        {
                            _pointGroupToyForNewPoints = null;
                            return null;
                        }
                    };
                    await genericCmd.Do();
                    multiCmd.Commands.Add(genericCmd);
                }
            }

            // For a toy pick, the preview and highlighted name are recomputed from the picked toy,
            // so the created item matches it. A CAD pick keeps the position and name left by the
            // last hover.
            if (selectedObjects[0] is IToyViewModel toyVM)
            {
                var pt = (PhysicalToy)toyVM.GetToy();
                UpdateOffsetPreviewPoint(pt, pt.Name);
            }

            switch (_vm.OffsetPointMode)
            {
                // The new point goes into the group's holder and is named from the highlighted
                // name through ConstructionName_Offset. It is also excluded from ghosting.
                case CreateOffsetPointsViewModel.OffsetPointModes.Points:
                {
                    //create point
                    var createPointCmd = new CreatePointCommand(Facade)
                    {
                        ParentCubby = _pointGroupToyForNewPoints.GetFirstHolderOfMe(),
                        Name = string.Format(Strings.ConstructionName_Offset, _vm.HighlightedToyName),
                        Point = _previewPoint.Point
                    };
                    await createPointCmd.Do();
                    multiCmd.Commands.Add(createPointCmd);
                    ToysToExcludeFromGhosting.Add(createPointCmd.NewToy);
                    break;
                }
                case CreateOffsetPointsViewModel.OffsetPointModes.PointFeatures:
                {
                    //create a pt construction and set the nominal.
                    var mim = Facade.ProjectionPlaneSelector.DataContext;
                    // Uses the next unique feature name when that control is enabled; otherwise
                    // uses the offset name built from the highlighted toy.
                    var featureName = mim.NextFeatureNameControlIsEnabled
                        ? mim.GetNextUniqueFeatureName()
                        : string.Format(Strings.ConstructionName_Offset, _vm.HighlightedToyName);

                    var createPointFeatureCmd = new CreateConstructionCommand(Facade, new PointBehavior(), true, useCustomName: featureName);
                    await createPointFeatureCmd.Do();
                    multiCmd.Commands.Add(createPointFeatureCmd);


                    var constr = createPointFeatureCmd.NewToy;

                    // A separate PointToy, built from the preview, becomes the new construction's
                    // nominal and is excluded from ghosting.
                    var nominalPtToy = new PointToy(_previewPoint);

                    var setNom = new SetNominalCommand(Facade, constr.Yield(), nominalPtToy);
                    ToysToExcludeFromGhosting.Add(nominalPtToy);
                    await setNom.Do();
                    multiCmd.Commands.Add(setNom);
                    break;
                }
            }

            multiCmd.AlreadyDone = true;
            await multiCmd.Run();

            // Returns no next steps; repetition comes from RepeatAfterSelection.
            return null;
        }
    }
}
