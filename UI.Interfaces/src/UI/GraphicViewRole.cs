namespace UI.Interfaces.UI
{
    /// <summary>What a graphics view is used for; translators draw differently for each.</summary>
    public enum GraphicViewRole
    {
        MetrologyGraphicsView,
        CrossSection,
        CrossSectionInLayout,
        Drawing,
        Reporting,
        Preview,
        Overlay,
        SecondaryImage,
        Misc,

        /// <summary>A cross-section view inside a drawing (DrawingItemViewFactory says EditableCrossSection).</summary>
        EditableCrossSection = CrossSectionInLayout,

        /// <summary>A graphical view inside a drawing (DrawingItemViewFactory says ViewableDrawing).</summary>
        ViewableDrawing = Drawing,

        /// <summary>A report view (CrossSectionViewModel's report mode says ReportCrossSection, the callout translator Report).</summary>
        ReportCrossSection = Reporting,
        Report = Reporting
    }
}
