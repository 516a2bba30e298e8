/*
 * Adapts a perimeter action parameter, a list of vector points plus an inclusion flag, by wrapping
 * each point in its own ActionParamNVectorWrapper and combining their state. Default, cancel,
 * pending-change and validity queries are passed on to the point wrappers. This class itself
 * handles the inclusion flag for cancel and pending changes.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Instruments;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class ActionParamPerimeterWrapper : ActionParameterWrapper<ActionParamPerimeter>
    {
        public List<ActionParamNVectorWrapper> WrappedPerimeterPoints { get; } = new List<ActionParamNVectorWrapper>();
        /// <summary>
        /// Holds the parameter's pts list as read at construction; the point wrappers are built
        /// from it in the same order.
        /// </summary>
        readonly List<ActionParamNVector> _startingPts;
        bool _startingIsInclusion;
        private UI.BusinessLogic.DisplayProperties.BoolValue _isInclusion;

        public ActionParamPerimeterWrapper(IFacade facade, ActionParamPerimeter actionParameter)
            : base(facade, actionParameter)
        {
            _startingPts = actionParameter.pts;
            _startingIsInclusion = actionParameter.isInclusion;

            foreach (var pt in _startingPts)
            {
                WrappedPerimeterPoints.Add(new ActionParamNVectorWrapper(facade, pt));
            }
        }

        [Refreshable]
        public UI.BusinessLogic.DisplayProperties.BoolValue IsInclusion => _isInclusion ?? (_isInclusion =
            new UI.BusinessLogic.DisplayProperties.BoolValue(() => Strings.Is_Inclusion, DisplayPropertyTooltip.None)
            {
                DataSource = () => ActionParameter.isInclusion,
                CommandWhenChanged = val =>
                {
                    ActionParameter.isInclusion = (bool)val;
                    return null;
                },
                EnabledCheck = () => false
            });

        public override object ExposedParameterValue => WrappedPerimeterPoints;

        public override bool OtherThanDefault => WrappedPerimeterPoints.Any(w => w.OtherThanDefault);

        public override void SetToDefault()
        {
            WrappedPerimeterPoints.ForEach(w => w.SetToDefault());
        }

        protected override void Cancel()
        {
            WrappedPerimeterPoints.ForEach(w => w.CancelChanges());
            // Each point wrapper restores its own starting vector; only the inclusion flag is
            // restored here.
            ActionParameter.isInclusion = _startingIsInclusion;
        }

        public override bool PendingChanges => WrappedPerimeterPoints.Any(w => w.PendingChanges)
            || ActionParameter.isInclusion != _startingIsInclusion;
        /// <summary>
        /// All returns true for an empty point list, so a perimeter with no points counts as valid.
        /// </summary>
        public override bool IsValid => WrappedPerimeterPoints.All(w => w.IsValid);
    }
}
