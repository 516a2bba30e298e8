/*
 * Combines several projected-angle vector properties into one display value for a multi-selection
 * panel. DataSource is a closure that, on each read, compares every child's X, Y and Z with the
 * first child's. It sets one difference flag per component and builds one merged vector from the
 * distinct values. No OnUserChanged or text setters are assigned here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.DisplayProperties
{
    public class MultiProjectedAnglesValue : ProjectedAnglesValue, IMultiValue
    {
        public MultiProjectedAnglesValue(IFacade facade, IEnumerable<ProjectedAnglesValue> valuesIn, IEnumerable<object> data, Func<IMultiPanel> panel) :
            base(facade, () => valuesIn.FirstOrDefault()?.Label, DisplayPropertyTooltip.None)
        {
            Panel = panel;
            var values = valuesIn as IList<ProjectedAnglesValue> ?? valuesIn.ToList();
            // At least one child is required, because First throws on an empty list, both here and
            // inside the closure.
            var first = values.First();
            Label = first.Label;
            Func<NFreeVector> getSource = () =>
            {
                // The flags are reset on every read. A mix of null and non-null child vectors
                // marks all three components as different before the loop runs.
                RepresentsDifferentValues2 = RepresentsDifferentValues3 = RepresentsDifferentValues = false;
                if (values.Any(v => v.DataSource() == null))
                {
                    if (values.Any(v => v.DataSource() != null))
                    {
                        RepresentsDifferentValues2 = RepresentsDifferentValues3 = RepresentsDifferentValues = true;
                    }
                }

                var first = values.First().DataSource();
                if (first == null)
                {
                    return null;
                }

                var x = first.X;
                var y = first.Y;
                var z = first.Z;
                // The distinct components are collected per axis. Example: children (10,20,0) and
                // (10,25,0) give xSet {10}, ySet {20,25} and zSet {0}, which sets only
                // RepresentsDifferentValues2.
                var xSet = new HashSet<double>();
                var ySet = new HashSet<double>();
                var zSet = new HashSet<double>();
                foreach (var item in values)
                {
                    var source = item.DataSource();
                    if (source == null)
                    {
                        continue;
                    }

                    var xTemp = source.X;
                    var yTemp = source.Y;
                    var zTemp = source.Z;
                    xSet.Add(xTemp);
                    ySet.Add(yTemp);
                    zSet.Add(zTemp);
                    // X maps to RepresentsDifferentValues, Y to RepresentsDifferentValues2 and Z
                    // to RepresentsDifferentValues3. Once a flag is set, it stays true for the
                    // rest of the loop.
                    if (!RepresentsDifferentValues)
                    {
                        RepresentsDifferentValues = !xTemp.IsEqualWithinTolerance(x, 1e-14);
                    }

                    if (!RepresentsDifferentValues2)
                    {
                        RepresentsDifferentValues2 = !yTemp.IsEqualWithinTolerance(y, 1e-14);
                    }

                    if (!RepresentsDifferentValues3)
                    {
                        RepresentsDifferentValues3 = !zTemp.IsEqualWithinTolerance(z, 1e-14);
                    }
                }

                if (xSet.Any())
                {
                    // The merged vector starts as a MakeCopy of the first child's vector. Each
                    // component is then taken from Define over that axis's set.
                    var source = first.MakeCopy();
                    source.x = xSet.Define(x => x);
                    source.y = ySet.Define(y => y);
                    source.z = zSet.Define(z => z);
                    return source;
                }

                return null;
            };
            // The enabled and visibility checks are derived from all children once, at
            // construction.
            EnabledCheck = MultiHelperMethods.IsEnabled(values);
            VisibilityCheck = MultiHelperMethods.IsVisible(values);
            DataSource = getSource;
        }

        public Func<IMultiPanel> Panel { get; }
    }
}
