namespace UI.Interfaces.Managers
{
    /// <summary>What probing does with the projection plane (IMeasurementController.PlaneProbeAction).</summary>
    public enum ProjectionPlaneProbeAction
    {
        None,
        AddNewPlaneConstruction,
        AddNewAdditionalPlaneConstruction,
        EditPlaneConstruction,
        RemoveProjectionPlane
    }
}
