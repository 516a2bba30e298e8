namespace UI.Interfaces.UI
{
    /// <summary>The developer options window (UI.WpfCore DeveloperEntityViewModel), opened from the title bar.</summary>
    public interface IDeveloperEntityViewModel : IViewBoss
    {
    }
}
