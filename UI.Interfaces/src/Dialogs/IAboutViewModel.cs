using System.Threading.Tasks;

namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// The about dialog, shown from the title bar.
    /// </summary>
    public interface IAboutViewModel
    {
        Task Show();
    }
}
