namespace UI.Settings
{
    /// <summary>
    /// The colour theme the user chose (ApplicationSettings.ColorTheme); System, the default, follows
    /// the operating system.
    /// </summary>
    public enum ColorTheme
    {
        System,
        Dark,
        Light,
        NineteenNinetyTheme
    }
}
