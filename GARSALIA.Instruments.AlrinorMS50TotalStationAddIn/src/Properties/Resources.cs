/*
 * Loads the add-in's embedded pictures as bitmaps, opening a manifest resource by name on each
 * read.
 */
namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn.Properties
{
    /// <summary>The add-in's pictures, embedded beside the code.</summary>
    internal static class Resources
    {
        internal static System.Drawing.Bitmap Alrinor_MS50 => Load("Alrinor_MS50.png");

        private static System.Drawing.Bitmap Load(string name)
        {
            // The resource name is the namespace plus the file name, e.g.
            // "GARSALIA.Instruments.AlrinorMS50TotalStationAddIn.Properties.Alrinor_MS50.png".
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream(typeof(Resources).Namespace + "." + name))
                return new System.Drawing.Bitmap(stream);
        }
    }
}
