// Stand-in for the LMF tracker SDK's measurement status (LMF.Tracker.MeasurementStatus): the tracker's readiness and
// the preconditions that keep it from measuring.
using System.Collections.Generic;
using LMF.Tracker.BasicTypes.Collections;
using LMF.Tracker.Enums;

namespace LMF.Tracker.MeasurementStatus
{
    public delegate void MeasurementStatusChangedHandler(MeasurementStatusValue sender, EMeasurementStatus newValue);
    public delegate void PreconditionsChangedHandler(MeasurementPreconditionCollection sender);

    public class MeasurementPrecondition
    {
        internal MeasurementPrecondition(int number, string title, string description, string solution)
        {
            Number = number;
            Title = title;
            Description = description;
            Solution = solution;
        }

        public int Number { get; }
        public string Title { get; }
        public string Description { get; }
        public string Solution { get; }
        public override string ToString() => Title;
    }

    public class MeasurementPreconditionCollection : ReadOnlyCollectionBase<MeasurementPrecondition>
    {
        public event PreconditionsChangedHandler Changed;

        internal void Set(IEnumerable<MeasurementPrecondition> preconditions)
        {
            Items.Clear();
            Items.AddRange(preconditions);
            Changed?.Invoke(this);
        }
    }

    public class MeasurementStatusValue
    {
        private EMeasurementStatus _value;

        internal MeasurementStatusValue(EMeasurementStatus value) { _value = value; }

        public MeasurementPreconditionCollection Preconditions { get; } = new MeasurementPreconditionCollection();
        public event MeasurementStatusChangedHandler Changed;
        public EMeasurementStatus Value => _value;

        internal void Set(EMeasurementStatus value)
        {
            if (value == _value)
                return;
            _value = value;
            Changed?.Invoke(this, value);
        }
    }
}
