namespace UI.BusinessLogic.DispProps2.Abstract
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GARSALIA.Core;

    using UI.Interfaces.Commands.Base;

    /// <summary>
    /// Specifies a setting to go into the settings window. This class is the base class for things that have underlying datasources.
    /// Note that DataProp adds the concept of a command, which is functionality that LabelledProps don't have, they just have an underlying object and labels. This object is the data source.
    /// <para>
    /// <see cref="TBldg"/> is the original type of the value being manipulated.
    /// <see cref="TBldgNullable"/> is the type after the !HasValue case is resolved. E.g. Could be the same or `double?` -> `double`
    /// </para>
    /// </summary>
    public abstract class DataProp<TBldg, TBldgNullable> : DisplayProp
    {
        /// <summary>
        /// Returned by the merged DataSource in place of a shared value when the selected objects
        /// disagree.
        /// </summary>
        protected abstract TBldgNullable ValueToReturnIfRepresentsDifferentValues { get; }

        private bool _representsDifferentValues;

        /// <summary>
        /// Builds the command for a user edit from the new value and the objects being changed.
        /// </summary>
        public Func<TBldg, IEnumerable<object>, ICommandBase> OnUserChanged { get; set; }

        public TBldg DefaultValue { get; set; }

        public bool IsReadOnly { get; set; }

        public Func<TBldgNullable> DataSource { get; private set; }

        public bool RepresentsDifferentValues
        {
            get => _representsDifferentValues;
            set
            {
                // Raises PropertyChanged only on a real change, so repeated refreshes that give
                // the same result don't notify bindings.
                if (value == _representsDifferentValues)
                {
                    return;
                }

                _representsDifferentValues = value;
                RaisePropertyChanged();
            }
        }

        public bool ContinuouslyUpdateTargets { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProp{TBldg, TBldgNullable}"/> class.
        /// </summary>
        /// <param name="target">This is a return value of the object we're simultaneously changing (and possibly looking up the value from; see <see cref="DataSource"/>).</param>
        /// <param name="dataSource">The deferred value that is shown.</param>
        /// <param name="continuouslyUpdateTargets">OPTIONAL. Default is <see langword="false"/>. If you're trying to modify values in tandem, like two DataProps which affect the
        /// same object, this boolean needs to be <see langword="true"/>.</param>
        protected DataProp(Func<object> target, Func<TBldgNullable> dataSource, bool continuouslyUpdateTargets = false)
            : base(target)
        {
            DataSource = dataSource;
            ContinuouslyUpdateTargets = continuouslyUpdateTargets;
        }

        /// <summary>
        /// This has to remain virtual because derived classes could do some post-manipulation of the value returned, as dictated
        /// by their settings.
        /// E.g. This could take in a building value of a non-unit measureable object (i.e. a step size converted into a feet display) and then set it back to
        /// a building value of 1.0.
        /// </summary>
        protected virtual ICommandBase GetCommand(TBldg value)
        {
            // Yield wraps the single target into a sequence, so the same delegate serves one
            // object or a list of them.
            return OnUserChanged(value, Target().Yield());
        }

        /// <summary>
        /// Makes one prop stand for several selected objects. sourceProps must be non-empty, since
        /// First and index 0 are read.
        /// </summary>
        protected static void SetUpDataPropForMulti(IReadOnlyList<DataProp<TBldg, TBldgNullable>> sourceProps, DataProp<TBldg, TBldgNullable> targetMultiProp)
        {
            SetUpDisplayPropForMulti(sourceProps, targetMultiProp);

            var firstProp = sourceProps.First();

            targetMultiProp.OnUserChanged = firstProp.OnUserChanged;
            targetMultiProp.DefaultValue = firstProp.DefaultValue;
            targetMultiProp.IsReadOnly = firstProp.IsReadOnly;
            // Every call re-reads every source, so the merged value and the differing flag follow
            // the underlying objects.
            targetMultiProp.DataSource = () =>
                 {
                     var firstVal = sourceProps[0].DataSource();
                     var oneIsDifferent = false;
                     // Stops at the first mismatch. For example, sources 2, 2, 3 stop at the third
                     // and report differing values.
                     for (var i = 1; i < sourceProps.Count; i++)
                     {
                         if (!sourceProps[i].DataSource().Equals(firstVal))
                         {
                             oneIsDifferent = true;
                             break;
                         }
                     }

                     // Set as a side effect of reading the value, so bindings learn of mixed
                     // values only when DataSource is evaluated.
                     targetMultiProp.RepresentsDifferentValues = oneIsDifferent;

                     if (!oneIsDifferent)
                     {
                         return firstVal;
                     }
                     else
                     {
                         // Read from the first prop, so the placeholder for mixed values is that
                         // prop's choice.
                         return firstProp.ValueToReturnIfRepresentsDifferentValues;
                     }
                 };

            targetMultiProp.ContinuouslyUpdateTargets = firstProp.ContinuouslyUpdateTargets;
        }
    }
}
