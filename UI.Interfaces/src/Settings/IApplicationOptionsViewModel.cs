using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.Interfaces.Settings
{
    /// <summary>The application options dialog (UI.WpfCore ApplicationOptionsViewModel), opened at a page.</summary>
    public interface IApplicationOptionsViewModel : IViewBoss
    {
        /// <summary>Hands over the project the options dialog works against.</summary>
        void SetFacade(IFacade facade);
        Options SelectedOption { get; set; }
    }
}
