using System.Threading.Tasks;

namespace UI.Interfaces.UI
{
    /// <summary>The tree pane's view (UI.Navigation.Wpf TreeView): brings an item into view; its list is the name editor.</summary>
    public interface ITreeView : IView
    {
        Task ExpandItemIntoView(object item);
        object ListView { get; }
    }
}
