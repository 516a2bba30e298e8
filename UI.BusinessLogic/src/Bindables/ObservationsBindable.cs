/*
 * Shows the earliest and latest observation timestamps found under a toy. Each getter calls
 * GetEarliestAndLatestDescendentObservation again and is null when that end has no observation.
 */
using System;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.BusinessLogic.Bindables
{
    public class ObservationsBindable : RefreshableVmBase
    {
        public MetrologyBuildingToy Toy { get; }
        public ObservationsBindable(MetrologyBuildingToy toy) => Toy = toy;
        public DateTime? FirstMeasurementTime => Toy.GetEarliestAndLatestDescendentObservation().Item1?.TimeStamp;
        public DateTime? LastMeasuredTime => Toy.GetEarliestAndLatestDescendentObservation().Item2?.TimeStamp;

        /// <summary>
        /// No time is cached, so after the base refresh both names are raised to make bound views
        /// read the values again.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(LastMeasuredTime));
            RaisePropertyChanged(nameof(FirstMeasurementTime));
        }
    }
}
