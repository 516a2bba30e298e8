/*
 * Collects points that the user picks on a CAD model, one per selection step, fits a geometry to
 * all of them and shows the fitted feature as a temporary preview. AddPoint and RemovePoint change
 * the per-step point view models, and then both go through DoFitAndUpdateGraphics. That method
 * removes the old preview, refits, and orients the fitted normals against the normal of the point
 * just clicked or removed. It then builds a new preview view model. Every toy shown is added to
 * the step's list of toys excluded from ghosting and is made unselectable. CleanUp only removes
 * graphics; the stored points stay.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using Prism.Events;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Models
{
    public class ExtractFeaturesUsingPointsModel
    {
        private IToyViewModel temporaryFeatureVm;
        /// <summary>
        /// Null until a fit has succeeded, and null again after a failed fit.
        /// </summary>
        public PhysicalToy ProxyPhysicalToy => (PhysicalToy) temporaryFeatureVm?.GetToy();
        /// <summary>
        /// Fit input, rebuilt from the current point view models on each read.
        /// </summary>
        public List<NVector> Points => _pointVms.Values.Select(p => p.Toy.Point).ToList();

        public void AddPoint(CadComponentSelection cadSelection, IFacade facade, SelectionStep step)
        {
            var physicalToyFromCad = facade.CadHelper.CreatePhysicalToyFromCadExtraction(cadSelection, CadExtractionMode.CadSurfacePoints);

            // Only point extractions are stored; any other result adds nothing, yet the fit below
            // still reruns.
            if (physicalToyFromCad is PointToy p)
            {
                step.ToysToExcludeFromGhosting.Add(p);
                p.ObjectColor = Color.Fuchsia;
                p.WasExtractedFromCad = true;
                var pvm = (PointToyViewModel) ToyViewModelFactory.CreateNewToyVm(p, facade);
                pvm.IsSelectable = false;
                // Dictionary.Add throws if this step already has a point.
                _pointVms.Add(step, pvm);
            }
            DoFitAndUpdateGraphics(facade, step, physicalToyFromCad as PointToy, false);
        }

        /// <summary>
        /// One point view model per selection step.
        /// </summary>
        private readonly Dictionary<SelectionStep, PointToyViewModel> _pointVms = new Dictionary<SelectionStep, PointToyViewModel>();

        private void DoFitAndUpdateGraphics(IFacade facade, SelectionStep step, PointToy clickedPointOnCad, bool suppressFitErrorToast)
        {
            facade.GraphicsPaneMgr.RemoveGraphicsForObjects(temporaryFeatureVm.Yield());
            var multiFit = new MultiFit(Points);
            var results = multiFit.RunFits();
            // Cleared before the new result is used, so a failed fit leaves no preview.
            temporaryFeatureVm = null;
            // Only the first fit result is used.
            var result = results.FirstOrDefault()?.fittedGeometry;
            if (result != null)
            {
                var clickedNVector = clickedPointOnCad?.Normal;
                // Orientation needs the clicked point's normal; line results skip it.
                if (clickedNVector != null && !(result is Line))
                {
                    // Flips a planar result whose normal points away from the clicked normal, that
                    // is, when the dot product is negative.
                    if (result is IPlanar planarResult && planarResult.GetPlane().GetDirection().Dot(clickedNVector) < 0)
                    {
                        planarResult.ReverseNormalDirection();
                    }

                    var closestPointResult = result.ProjectPoint(clickedPointOnCad.Point);
                    // Compares the fitted surface normal at the clicked point's projection with
                    // the clicked normal. If they oppose, the inward-normal flag is toggled for
                    // the listed shape types; other types are left as they are.
                    if (closestPointResult.normal.Dot(clickedNVector) < 0)
                    {
                        switch (result)
                        {
                            case Circle r:
                                r.InwardPositiveNormals = !r.InwardPositiveNormals;
                                break;
                            case Ellipse r:
                                r.InwardPositiveNormals = !r.InwardPositiveNormals;
                                break;
                            case Slot r:
                                r.InwardPositiveNormals = !r.InwardPositiveNormals;
                                break;
                            case Sphere r:
                                r.InwardPositiveNormals = !r.InwardPositiveNormals;
                                break;
                            case Cylinder r:
                                r.InwardPositiveNormals = !r.InwardPositiveNormals;
                                break;
                            case Paraboloid r:
                                r.InwardPositiveNormals = !r.InwardPositiveNormals;
                                break;
                            case Cone r:
                                r.InwardPositiveNormals = !r.InwardPositiveNormals;
                                break;
                            case Torus r:
                                r.InwardPositiveNormals = !r.InwardPositiveNormals;
                                break;
                        }
                    }
                }
                var physicalToyFromFit = MetrologyBuilding.MakePhysicalToyFromGeometryBase(result);
                // Planes and lines are drawn opaque; other shapes use alpha 125, so they are
                // partly see-through.
                physicalToyFromFit.ObjectColor = physicalToyFromFit is IPlanar || physicalToyFromFit is LineToy ? Color.Chartreuse : Color.FromArgb(125, Color.Chartreuse);
                physicalToyFromFit.WasExtractedFromCad = true;
                step.ToysToExcludeFromGhosting.Add(physicalToyFromFit);
                temporaryFeatureVm = ToyViewModelFactory.CreateNewToyVm(physicalToyFromFit, facade);
                temporaryFeatureVm.VisibilityState = VisibilityState.Visible;
                temporaryFeatureVm.IsSelectable = false; //this prevents it from getting ghosted and extra added to the same stage
            }
            else
            {
                // A failed fit with one or two points is silent. The toast needs at least three
                // points and is suppressed when a point is removed.
                if (Points.Count > 2 && !suppressFitErrorToast)
                {
                    var payload = new ExclamationShowToastPayload(Strings.UnableToFitToCurrentPoints, ToastSeverity.Error);
                    IoC.Current?.Container.GetInstance<IEventAggregator>().GetEvent<ShowToastEvent>().Publish(payload);
                    // The points are still drawn after a failed fit.
                    UpdateGraphics(facade);
                    return;
                }
            }
            UpdateGraphics(facade);
        }

        public void UpdateGraphics(IFacade facade)
        {
            facade.RequestGraphicsUpdateForObjects(_pointVms.Values.Concat(temporaryFeatureVm.Yield()));
        }

        public void RemovePoint(IFacade facade,  SelectionStep step)
        {
            if (_pointVms.ContainsKey(step))
            {
                var pointVm = _pointVms[step];
                // All graphics are removed before the refit redraws the remaining points.
                facade.GraphicsPaneMgr.RemoveGraphicsForObjects(_pointVms.Values.Concat(temporaryFeatureVm.Yield()));
                _pointVms.Remove(step);
                step.ToysToExcludeFromGhosting.Remove(temporaryFeatureVm?.GetToy());
                step.ToysToExcludeFromGhosting.Remove(pointVm.Toy);
                // The removed point's toy serves as the orientation reference for the refit.
                DoFitAndUpdateGraphics(facade, step, pointVm.Toy, suppressFitErrorToast: true);
            }
            else
            {
                // No point is stored for this step, so the refit runs without an orientation
                // reference.
                DoFitAndUpdateGraphics(facade, step, clickedPointOnCad: null, suppressFitErrorToast: true);
            }
        }

        public void CleanUp(IFacade facade)
        {
            // Only graphics are removed; the point dictionary and the preview reference stay set.
            facade.GraphicsPaneMgr.RemoveGraphicsForObjects(_pointVms.Values.Concat(temporaryFeatureVm.Yield()));
        }
    }
}
