/*
 * Presents a set of error statistics as read-only display values for minimum, maximum, maximum
 * absolute, average, RMS and count. Each value object is created on its first read and holds a
 * DataSource delegate that calls the statistics delegate again, so the numbers follow whichever
 * StatisticsDouble it returns at that time rather than one fixed at construction. The tolerance
 * predicate is applied only to Max and MaxAbs, so only those two can be marked out of range. Five
 * values carry the ComparisonSummary composite mapping with Order 0, while Avg is only marked
 * Refreshable.
 */
using GARSALIA.Core;
using System;
using System.Linq;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.BusinessLogic.DisplayProperties;
using UI.Localization;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.Bindables
{
    public class StatisticsBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Called anew on every read of ErrorStatistics, so the object it yields can differ between
        /// refreshes.
        /// </summary>
        private readonly Func<StatisticsDouble> _statistics;
        /// <summary>
        /// Takes a statistic's value and returns true when it breaks the tolerance; with a
        /// predicate x =&gt; Math.Abs(x) &gt; 0.05, a MaxAbs of 0.07 is flagged and 0.03 is not.
        /// </summary>
        private readonly Func<double, bool> _isOutsideTolerance;

        public StatisticsDouble ErrorStatistics => _statistics();


        /// <summary>
        /// The arguments are stored as given; none is checked for null here.
        /// </summary>
        public StatisticsBindable(IFacade facade, Func<StatisticsDouble> statistics, Func<double, bool> isOutsideTolerance)
        {
            _facade = facade;
            _statistics = statistics;
            _isOutsideTolerance = isOutsideTolerance;
        }

        private LengthValue _minMagnitude;
        [Mapping.Property(Group.None, true, Mapping.MappingConstants.DefaultPriority, null,
            Composite = CompositeGroup.ComparisonSummary,
            Order = 0)]
        public LengthValue MinMagnitude
        {
            get
            {
                // Created once; the label comes from the localized Min string and the value cannot
                // be edited.
                if (_minMagnitude == null)
                {
                    _minMagnitude = new LengthValue(
                        () => _facade,
                        () => Strings.Min,
                        DisplayPropertyTooltip.None,
                        isReadOnly: true)
                    {
                        DataSource = () => ErrorStatistics.Min,
                    };
                }
                return _minMagnitude;
            }
        }

        private LengthValue _maxMagnitude;
        [Mapping.Property(Group.None, true, Mapping.MappingConstants.DefaultPriority, null,
            Composite = CompositeGroup.ComparisonSummary,
            Order = 0)]
        public LengthValue MaxMagnitude
        {
            get
            {
                if (_maxMagnitude == null)
                {
                    // The range check calls the predicate each time it is evaluated, so a new Max
                    // is judged against the tolerance without rebuilding this object.
                    _maxMagnitude = new LengthValue(
                        () => _facade,
                        () => Strings.Max,
                        DisplayPropertyTooltip.None,
                        isReadOnly: true)
                    {
                        DataSource = () => ErrorStatistics.Max,
                        DataValueIsOutOfRangeCheck = () => _isOutsideTolerance(ErrorStatistics.Max)
                    };
                }
                return _maxMagnitude;
            }
        }


        private LengthValue _maxAbsMagnitude;
        [Mapping.Property(Group.None, true, Mapping.MappingConstants.DefaultPriority, null,
            Composite = CompositeGroup.ComparisonSummary,
            Order = 0)]
        public LengthValue MaxAbsMagnitude
        {
            get
            {
                if (_maxAbsMagnitude == null)
                {
                    // The DataSource yields null when the statistics delegate returns null, while
                    // the range check reads MaxAbs from it directly.
                    _maxAbsMagnitude = new LengthValue(
                        () => _facade,
                        () => Strings.Maximum__abs_,
                        DisplayPropertyTooltip.None,
                        isReadOnly: true)
                    {
                        DataSource = () => ErrorStatistics?.MaxAbs,
                        DataValueIsOutOfRangeCheck = () => _isOutsideTolerance(ErrorStatistics.MaxAbs)
                    };
                }
                return _maxAbsMagnitude;
            }
        }


        private LengthValue _avg;
        /// <summary>
        /// Unlike the other values, Avg has no Mapping.Property attribute, only Refreshable, so it
        /// takes no part in the ComparisonSummary composite.
        /// </summary>
        [Refreshable]
        public LengthValue Avg
        {
            get
            {
                if (_avg == null)
                {
                    _avg = new LengthValue(
                        () => _facade,
                        () => Strings.Avg,
                        DisplayPropertyTooltip.None,
                        isReadOnly: true)
                    {
                        DataSource = () => ErrorStatistics.Avg,
                    };
                }
                return _avg;
            }
        }

        private LengthValue _rmsMagnitude;
        [Mapping.Property(Group.None, true, Mapping.MappingConstants.DefaultPriority, null,
            Composite = CompositeGroup.ComparisonSummary,
            Order = 0)]
        public LengthValue RmsMagnitude
        {
            get
            {
                if (_rmsMagnitude == null)
                {
                    // Shows the root mean square from the statistics; no tolerance check is
                    // attached to it.
                    _rmsMagnitude = new LengthValue(
                        () => _facade,
                        () => Strings.RMS,
                        DisplayPropertyTooltip.None,
                        isReadOnly: true)
                    {
                        DataSource = () => ErrorStatistics.Rms,
                    };
                }
                return _rmsMagnitude;
            }
        }

        private IntValue _count;
        [Mapping.Property(Group.None, true, Mapping.MappingConstants.DefaultPriority, null,
            Composite = CompositeGroup.ComparisonSummary,
            Order = 0)]
        public IntValue Count
        {
            get
            {
                if (_count == null)
                {
                    // An IntValue rather than a LengthValue, so the count is shown as an integer,
                    // not as a length.
                    _count = new IntValue(
                        () => _facade,
                        () => Strings.Count,
                        DisplayPropertyTooltip.None,
                        isReadOnly: true)
                    {
                        DataSource = () => ErrorStatistics.Count,
                    };
                }
                return _count;
            }
        }
    }
}
