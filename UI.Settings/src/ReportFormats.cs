namespace UI.Settings
{
    /// <summary>
    /// How reports are written (ApplicationSettings.ReportFormat): PDF or XPS, straight to a file, or
    /// Smart, the default from Windows 10 on.
    /// </summary>
    public enum ReportFormats
    {
        File,
        Smart,
        PDF,
        XPS
    }
}
