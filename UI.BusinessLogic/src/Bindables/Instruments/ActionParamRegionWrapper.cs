/*
 * Adapts a region action parameter made of several perimeters plus point-to-point and line-to-line
 * range values. Each part gets its own wrapper, and WrappedParameters gathers them so that
 * default, cancel, pending-change and validity queries cover every part. Only the perimeter
 * wrappers are exposed for display.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Instruments;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables.Instruments
{

    public class ActionParamRegionWrapper : ActionParameterWrapper<ActionParamRegion>
    {
        public ActionParamDoubleWithRangeWrapper PointToPoint { get; }
        public ActionParamDoubleWithRangeWrapper LineToLine { get; }

        public List<IActionParameterWrapper> WrappedParameters { get; }

        public List<ActionParamPerimeterWrapper> WrappedPerimeterPoints { get; } = new List<ActionParamPerimeterWrapper>();
        readonly List<ActionParamPerimeter> _startingPerims;
        public ActionParamRegionWrapper(IFacade facade, ActionParamRegion actionParameter, UnitsProfile unitsProfile)
            : base(facade, actionParameter)
        {
            _startingPerims = actionParameter.perims;

            foreach (var pt in _startingPerims)
            {
                WrappedPerimeterPoints.Add(new ActionParamPerimeterWrapper(facade, pt));
            }

            // Only the two range wrappers receive the units profile; the perimeter wrappers are
            // built without it.
            PointToPoint = new ActionParamDoubleWithRangeWrapper(facade, ActionParameter.ptToPt, unitsProfile);
            LineToLine = new ActionParamDoubleWithRangeWrapper(facade, ActionParameter.lineToLine, unitsProfile);

            WrappedParameters = new List<IActionParameterWrapper>();
            // The order is perimeters first, then PointToPoint and LineToLine; every aggregate
            // query below walks this one list.
            WrappedParameters.AddRange(WrappedPerimeterPoints);
            WrappedParameters.Add(PointToPoint);
            WrappedParameters.Add(LineToLine);
        }

        public override object ExposedParameterValue => WrappedPerimeterPoints;

        public override bool OtherThanDefault => WrappedParameters.Any(w => w.OtherThanDefault);

        public override void SetToDefault()
        {
            WrappedParameters.ForEach(w => w.SetToDefault());
        }

        protected override void Cancel()
        {
            // Calls each child's public CancelChanges rather than restoring values here, so each
            // part goes back to its own starting state.
            WrappedParameters.ForEach(w => w.CancelChanges());
        }

        public override bool PendingChanges => WrappedParameters.Any(w => w.PendingChanges);
        public override bool IsValid => WrappedParameters.All(w => w.IsValid);
    }
}
