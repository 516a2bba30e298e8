namespace UI.Interfaces.Managers
{
    /// <summary>
    /// How measured points are projected (IProjectionSettings.SelectedProjectionMode). Auto and
    /// Automatic are both in use by different callers and kept apart here.
    /// </summary>
    public enum ProjectionMode
    {
        Off,
        Auto,
        Automatic,
        Plane,
        SelectedPlane,
        PreviousView,
        AlignmentPlane,
        ConnectedPlane,
        Vector,
        ReflectiveNormalAlignment,
        Cloud,
        Custom,
        Inherited
    }
}
