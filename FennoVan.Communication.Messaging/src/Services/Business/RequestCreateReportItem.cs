using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;
using System;
using FennoVan.Communication.Messaging.Services.Reporting;

namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Event used to request the creation of a <see cref="FeatureMeasurementItem"/>.
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class RequestCreateReportItem : BusinessEvent
    {
        /// <summary>
        /// The <see cref="MeasurementMode"/> for this measurement.
        /// </summary>
        public MeasurementMode Mode { get; set; }

        /// <summary>
        /// User selected <see cref="BfKey"/> for feature 1.
        /// </summary>
        public BfKey Feature1 { get; set; }

        /// <summary>
        /// User selected <see cref="BfKey"/> for feature 2.
        /// </summary>
        public BfKey Feature2 { get; set; }

        /// <summary>
        /// The <see cref="Transform"/> for offset1.
        /// </summary>
        public Transform Offset1 { get; set; }

        /// <summary>
        /// The <see cref="Transform"/> for offset2.
        /// </summary>
        public Transform Offset2 { get; set; }

        /// <summary>
        /// Instance to be used for creating a <see cref="FeatureMeasurementItem"/>
        /// outside of the Lead UI.
        /// </summary>
        /// <param name="feature1"><see cref="BfKey"/> for the first object
        /// to be selected.</param>
        /// <param name="feature2"><see cref="BfKey"/> for the second object
        /// to be selected.</param>
        [JsonConstructor]
        public RequestCreateReportItem(BfKey feature1, BfKey feature2, MeasurementMode mode) : base(null)
        {
            Feature1 = feature1;
            Feature2 = feature2;
            Mode = mode;
        }

        /// <summary>
        /// Single-feature form: Feature2 and both offsets stay unset.
        /// </summary>
        public RequestCreateReportItem(BfKey feature1, MeasurementMode mode) : base(null)
        {
            Feature1 = feature1;
            Mode = mode;
        }
    }
}
