namespace GARSALIA.CADAlignment.Reshaper
{
    /// <summary>
    /// Factory class to produce an instance of the Reshaper CAD Alignment class.
    /// </summary>
    public static class CADAlignmentFactoryReshaper
    {
        /// <summary>
        /// This instance is separate from the one MEF shares, so the two paths give different
        /// objects.
        /// </summary>
        private static readonly CADAlignmentReshaper Instance;

        public static ICADAlignment GetInstance()
        {
            return Instance;
        }

        static CADAlignmentFactoryReshaper()
        {
            Instance = new CADAlignmentReshaper();
        }
    }
}
