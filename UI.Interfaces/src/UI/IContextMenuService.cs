using System;
using System.Threading.Tasks;

namespace UI.Interfaces.UI
{
    /// <summary>A context menu built from named actions and shown at the mouse (UI.WpfCore.Services.ContextMenuService).</summary>
    public interface IContextMenuService
    {
        bool AltProof { get; set; }
        bool CaptureMouse { get; set; }
        Task AddMenuItems(params (string Name, Action MenuAction)[] items);
        int MenuItemsCount { get; }
        Task Show(Action<Key> previewKeyUp = null);
    }
}
