/*
 * Supplies callout settings for different kinds of toys: each class gives a template name, says
 * whether the callout carries data or expanded data, and computes the 3D anchor point where the
 * callout attaches. The generic base stores the toy and exposes it as the target by default.
 * Construction and pattern callouts do not compute a point of their own. They find another toy's
 * view model that implements ICalloutProvider and reuse that callout's anchor, so their result
 * depends on that provider. Any anchor can come back null when the needed toy, point or geometry
 * is missing.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Settings;

namespace UI.BusinessLogic.Models
{
    /// <summary>
    /// Callout for a CAD model: it has no data and is anchored at the translation part of the
    /// model's transform.
    /// </summary>
    public class CadToyCalloutInformation : CalloutInformation<CADToy>
    {
        public CadToyCalloutInformation(CADToy theToy) : base(theToy) { }
        public override string Template => nameof(ConditionalFmsBindings.CalloutNone);
        public override bool HasCalloutData => false;
        public override NVector GetAnchor()
        {
            return Toy.Transform.GetTranslation();
        }
    }

    public abstract class CalloutInformation<T> : GarsaliaLightVmBase, ICalloutInformation where T : Toy
    {
        /// <summary>
        /// The toy the callout describes; subclasses read it to compute their anchor.
        /// </summary>
        protected T Toy;
        public abstract string Template { get; }
        public abstract NVector GetAnchor();
        protected CalloutInformation(T theToy)
        {
            Toy = theToy;
        }
        public virtual bool HasCalloutData => false;
        public virtual bool HasExpandedCalloutData => false;
        /// <summary>
        /// Defaults to the wrapped toy; construction callouts override it to pick a different toy.
        /// </summary>
        public virtual Toy TargetToy => Toy;
    }

    public class CircularPatternDimensionCalloutInformation : CalloutInformation<CircularPatternDimensionToy>
    {
        public CircularPatternDimensionCalloutInformation(CircularPatternDimensionToy theToy) : base(theToy)
        {
        }
        public override string Template => nameof(ConditionalFmsBindings.CalloutCriteria);
        public override bool HasCalloutData => true;
        public override bool HasExpandedCalloutData => true;
        public override NVector GetAnchor()
        {
            // The origin may be null, and the null-conditional then yields a null anchor.
            var patternPoint = Toy.PatternResults.PatternOrigin;
            return patternPoint?.GetReduciblePoint();
        }
    }

    public class ConstructionCalloutInformation : CalloutInformation<Construction>
    {
        public ConstructionCalloutInformation(Construction theToy) : base(theToy)
        {
        }
        public override string Template => nameof(ConditionalFmsBindings.CalloutCriteria);
        public override bool HasCalloutData => true;
        public override bool HasExpandedCalloutData => true;
        public override NVector GetAnchor()
        {
            // Borrows the chosen target's own callout anchor. The result is null if there is no
            // target, no view model, or a view model that is not an ICalloutProvider.
            return (TargetToy?.GetViewModel() as ICalloutProvider)?.CalloutInfo.GetAnchor();
        }

        /// <summary>
        /// Tries the actual physical toy, then the nominal, then the computed nominal, and returns
        /// the first that is non-null and Valid; null when none qualifies.
        /// </summary>
        public override Toy TargetToy
        {
            get
            {
                var chosen = Toy.GetActualPhysicalToy();
                if (chosen != null && chosen.Valid)
                {
                    return chosen;
                }

                chosen = Toy.GetNominal();
                if (chosen != null && chosen.Valid)
                {
                    return chosen;
                }

                chosen = Toy.GetComputedNominal();
                if (chosen != null && chosen.Valid)
                {
                    return chosen;
                }

                return null;
            }
        }
    }

    public class PatternToyCalloutInformation : CalloutInformation<PatternToy>
    {
        public PatternToyCalloutInformation(PatternToy theToy) : base(theToy)
        {

        }
        public override string Template => nameof(ConditionalFmsBindings.CalloutCriteria);
        public override bool HasCalloutData => true;
        public override bool HasExpandedCalloutData => true;
        public override NVector GetAnchor()
        {
            List<GeometryConstruction> features = Toy.GetPatternFeatures();
            if (features == null)
            {
                return null;
            }

            // Stops at the first feature whose view model is a callout provider and returns its
            // anchor even if that anchor is null; later features are not tried.
            foreach (var feature in features)
            {
                if (feature.GetViewModel() is ICalloutProvider provider)
                {
                    return provider.CalloutInfo.GetAnchor();
                }
            }
            return null;
        }
    }

    public class PhysicalToyCalloutInformation : CalloutInformation<PhysicalToy>
    {
        public PhysicalToyCalloutInformation(PhysicalToy theToy, string template) : base(theToy)
        {
            Template = template;
        }
        /// <summary>
        /// Set once from the constructor argument, so one class serves several templates.
        /// </summary>
        public override string Template { get; }
        public override bool HasCalloutData => true;
        public override NVector GetAnchor()
        {
            if (!Toy.Valid) { return null; }
            if (Toy is CADFeatureToy c)
            {
                var ps = c.Mesh?.Vertices;
                if (ps == null || !ps.Any()) { return null; }
                // Middle vertex by index: with 7 vertices i is 3, with 8 it is 4.
                var i = ps.Count / 2;
                return ps[i].GetNVector();
            }
            var g = Toy.GetGeometry();
            if (g != null)
            {
                if (g is Line l)
                {
                    return l.GetMidPoint();
                }
                if (g is Arc o)
                {
                    // With dimensions shown, the first angle dimension decides the point, and
                    // First throws if the toy has none. The point lies at that dimension's radius,
                    // at half its angular span, in its frame; for example, start 30 and end 90
                    // give an angle of 30.
                    if (Toy.ShowDimensions)
                    {
                        var m = Toy.GetDimensions().OfType<DimensionableCharacteristicAngle>().First();
                        return m.Frame * new NVectorCylindric(m.Radius, (m.EndAngle - m.StartAngle) * 0.5, 0).GetCartesian();
                    }

                    return o.Frame * new NVectorCylindric(o.Radius, o.SpanDeg * 0.5, 0).GetCartesian();
                }
            }
            // Reached for toys that have no geometry, or geometry other than a line or arc.
            if (Toy is IPointReducible pr)
            {
                return pr.GetReduciblePoint();
            }
            return g?.GetOrigin();
        }
    }

    public class RegionalValuesCalloutInformation : CalloutInformation<Toy>
    {
        public RegionalValuesCalloutInformation(Toy theToy, CalloutRegionalValueToy regionalValuesCalloutToy) : base(theToy)
        {
            CalloutToy = regionalValuesCalloutToy;
        }
        public CalloutRegionalValueToy CalloutToy { get; set; }
        public override string Template => nameof(ConditionalFmsBindings.RegionalCalloutSlim);
        /// <summary>
        /// True only when the callout toy's data implements IRegionalValues and reports that it can
        /// hold regional values.
        /// </summary>
        public override bool HasCalloutData => (CalloutToy.GetData() as IRegionalValues)?.CanHaveRegionalValues() ?? false;
        public override NVector GetAnchor()
        {
            // Anchored at the callout toy's location point rather than at the wrapped toy.
            return CalloutToy.GetLocationPoint()?.GetReduciblePoint();
        }
    }
}
