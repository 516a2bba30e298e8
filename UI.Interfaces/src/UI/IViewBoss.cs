using System.Threading.Tasks;

namespace UI.Interfaces.UI
{
    /// <summary>A view model that shows its own view, in a window or a region (UI.BusinessLogic.ViewModels.Base.ViewBoss).</summary>
    public interface IViewBoss : Dialogs.IDriveDialog
    {
        Task Show();
        void ShowAndForget();
    }
}
