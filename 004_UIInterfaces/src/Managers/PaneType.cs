namespace UI.Interfaces.Managers
{
    /// <summary>
    /// The dockable panes of the main window. Several parts name the same pane differently (for
    /// example Toolbox/Tools, PropertyMap/PropertyPanel/PropertiesPanel/Properties); each name is kept
    /// as its own member until the callers agree on one.
    /// </summary>
    public enum PaneType
    {
        Toolbox,
        Tools,
        InstrumentTray,
        Instruments,
        InspectPlan,
        TreeView,
        TreePanel,
        PlayList,
        PlayListPanel,
        Actions,
        Graphics,
        MainControls,
        CriteriaPanel,
        Criteria,
        PropertyMap,
        PropertyPanel,
        PropertiesPanel,
        Properties,
        ScriptRunning,
        ScriptRunner,
        ScriptEditor,
        ScriptOutputPanel,
        Output,
        CrossSection,
        WatchWindow,
        CloudToCloud,
        CloudToCloudAlignment,
        CloudToCAD,
        CloudToCADGuidepointUI,
        Guidepoint
    }
}
