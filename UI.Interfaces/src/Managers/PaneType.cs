namespace UI.Interfaces.Managers
{
    /// <summary>
    /// The dockable panes of the main window, named as the workspace manager registers them. The
    /// order matters: the workspace manager keeps the first two (Toolbox, InstrumentTray) together.
    /// </summary>
    public enum PaneType
    {
        Toolbox,
        InstrumentTray,
        InspectPlan,
        PlayList,
        Graphics,
        CriteriaPanel,
        PropertyMap,
        ScriptRunning,
        CrossSection,
        WatchWindow,
        CloudToCloud,
        CloudToCAD
    }
}
