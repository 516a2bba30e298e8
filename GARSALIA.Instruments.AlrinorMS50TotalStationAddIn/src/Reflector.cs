namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
    /// <summary>
    /// Plain settable data holder; nothing here validates the values or ties them to each other.
    /// </summary>
    class Reflector
    {
        public string Name { get; set; }
        public double Constant { get; set; }
        public double Diameter { get; set; }
        public int ReflectorType { get; set; }
        public int ReflectorCode { get; set; }
        public bool ManufacturerSetting { get; set; }
        /// <summary>
        /// Leaves Name null, the numbers at zero and ManufacturerSetting false until set.
        /// </summary>
        public Reflector()
        {
        }
    }
}
