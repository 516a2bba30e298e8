namespace UI.Interfaces.Managers
{
    /// <summary>A view model that can be shown in a pane of the workspace (see <see cref="PaneInfo"/>).</summary>
    public interface IGarsaliaViewModel
    {
    }
}
