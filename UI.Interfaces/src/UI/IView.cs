namespace UI.Interfaces.UI
{
    /// <summary>A view; its data context is the view model that drives it.</summary>
    public interface IView
    {
        object DataContext { get; set; }
    }
}
