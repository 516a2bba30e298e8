namespace UI.BusinessLogic.Helpers
{
    /// <summary>The pages of the application options dialog (named by EnumHelper.GetLocalizationKey).</summary>
    public enum Options
    {
        Interface,
        Graphics,
        Cad,
        Units,
        Measurement,
        Tolerances,
        Colors,
        Gdt,
        Reporting,
        DataList,
    }

    /// <summary>The pages of the project settings dialog.</summary>
    public enum ProjectSettingsOptions
    {
        GeneralSettings,
    }
}
