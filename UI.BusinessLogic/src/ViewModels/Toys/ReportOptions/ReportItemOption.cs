namespace UI.BusinessLogic
{
    /// <summary>
    /// Option keys of report items kept beside ReportItemOptionsToyViewModel.Options (0-5), used
    /// when old project files are upgraded; like those, a value never changes.
    /// </summary>
    public static class ReportItemOption
    {
        public const int WrapText = 6;
        public const int ShowAlignedGeometry = 7;
    }
}
