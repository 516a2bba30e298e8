using FennoVan.Core.Data.Primitives;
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
    public class RequestCreateReportPrimitiveItem : BusinessEvent
    {
        /// <summary>
        /// The <see cref="MeasurementMode"/> for this measurement.
        /// </summary>
        public MeasurementMode Mode { get; set; }

        /// <summary>
        /// User selected <see cref="Primitive"/> for feature 1.
        /// </summary>
        public Primitive Feature1 { get; set; }

        /// <summary>
        /// User selected <see cref="Primitive"/> for feature 2.
        /// </summary>
        public Primitive Feature2 { get; set; }

        /// <summary>
        /// Instance to be used for creating a <see cref="FeatureMeasurementItem"/>
        /// outside of the Lead UI.
        /// </summary>
        /// <param name="feature1"><see cref="Primitive"/> for the first object
        /// to be selected.</param>
        /// <param name="feature2"><see cref="Primitive"/> for the second object
        /// to be selected.</param>
        [JsonConstructor]
        public RequestCreateReportPrimitiveItem(Primitive feature1, Primitive feature2, MeasurementMode mode) : base(null)
        {
            Feature1 = feature1;
            Feature2 = feature2;
            Mode = mode;
        }
    }
}
