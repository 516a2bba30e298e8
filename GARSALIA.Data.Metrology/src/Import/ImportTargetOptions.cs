namespace GARSALIA.Data.Metrology.Import
{
    /// <summary>
    /// Options to control how the import will be handled
    /// </summary>
    public class ImportTargetOptions
    {
        /// <summary>
        /// When true, imported clouds are created as measured and given MeasurementInstrument.
        /// </summary>
        public bool ImportAsMeasurements;
        public Instrument MeasurementInstrument;
    }
}
