using UI.Interfaces.UI;

namespace UI.Interfaces.Dialogs.WarningViews
{
    /// <summary>The developer's UX showroom window (UI.Navigation.ViewModels.UxDeveloperViewModel), opened from the developer menu.</summary>
    public interface IUxDeveloperView : IViewBoss
    {
    }
}
