namespace UI.Interfaces.UI
{
    /// <summary>What a graphics view is used for; translators draw differently for each.</summary>
    public enum GraphicViewRole
    {
        MetrologyGraphicsView,
        CrossSection,
        EditableCrossSection,
        CrossSectionInLayout,
        ReportCrossSection,
        Drawing,
        ViewableDrawing,
        Report,
        Reporting,
        Preview,
        Overlay,
        SecondaryImage,
        Misc
    }
}
