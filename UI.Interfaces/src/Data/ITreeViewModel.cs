/*
 * Declares the tree pane as disposable, with one awaitable call that expands the tree to a node.
 */
using System;
using System.Threading.Tasks;

namespace UI.Interfaces.Data
{
    /// <summary>The facade's tree pane (UI.Navigation.ViewModels.Tree.TreeViewModel).</summary>
    public interface ITreeViewModel : IDisposable
    {
        Task ExpandItemIntoView(IDataTreeNode objects);
    }
}
