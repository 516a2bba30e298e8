namespace GARSALIA.Instruments.AddInFramework
{
    /// <summary>
    /// One add-in found in the pipeline store; AddIn is the token handed back to LoadInstrumentAddIn.
    /// </summary>
    public class AddInInfo
    {
        public object AddIn { get; set; }

        public string FullName { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
