namespace UI.Interfaces.UI
{
    /// <summary>A view model told when its view is loaded into a window and unloaded.</summary>
    public interface IViewStateAware
    {
        void Load(IGarsaliaWindow window = null);
        void Unload();
    }
}
