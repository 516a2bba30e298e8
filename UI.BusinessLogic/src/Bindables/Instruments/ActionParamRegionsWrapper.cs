/*
 * Adapts a list of regions by wrapping each one in an ActionParamRegionWrapper, passing the units
 * profile down. Default, cancel, pending-change and validity queries are all answered by those
 * child wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Instruments;
using UI.Interfaces.Data;
using UI.Interfaces.Attributes;
using GARSALIA.Geometry;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class ActionParamRegionsWrapper : ActionParameterWrapper<ActionParamRegions>
    {
        public List<ActionParamRegionWrapper> WrappedParamRegions { get; } = new List<ActionParamRegionWrapper>();
        /// <summary>
        /// Holds the regions list read at construction; WrappedParamRegions has one wrapper per
        /// entry, in the same order.
        /// </summary>
        readonly List<ActionParamRegion> _startingPerims;
        public ActionParamRegionsWrapper(IFacade facade, ActionParamRegions actionParameter, UnitsProfile unitsProfile)
            : base(facade, actionParameter)
        {
            _startingPerims = actionParameter.regions;

            foreach (var pt in _startingPerims)
            {
                WrappedParamRegions.Add(new ActionParamRegionWrapper(facade, pt, unitsProfile));
            }
        }

        public override object ExposedParameterValue => WrappedParamRegions;

        public override bool OtherThanDefault => WrappedParamRegions.Any(w => w.OtherThanDefault);

        public override void SetToDefault()
        {
            WrappedParamRegions.ForEach(w => w.SetToDefault());
        }

        protected override void Cancel()
        {
            WrappedParamRegions.ForEach(w => w.CancelChanges());
        }

        /// <summary>
        /// Any is true as soon as one region has pending changes, and All makes an empty region
        /// list valid.
        /// </summary>
        public override bool PendingChanges => WrappedParamRegions.Any(w => w.PendingChanges);
        public override bool IsValid => WrappedParamRegions.All(w => w.IsValid);
    }
}
