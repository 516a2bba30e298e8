namespace GARSALIA.Instruments.FaroArmAddIn.Properties
{
    /// <summary>The add-in's resources (written from GetBitmap's use; the bitmap itself is not in the repo).</summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("GARSALIA.Instruments.FaroArmAddIn.Properties.Resources", typeof(Resources).Assembly));

        internal static System.Drawing.Bitmap faro_platinum_arm => (System.Drawing.Bitmap)ResourceManager.GetObject("faro_platinum_arm");
    }
}
