using System;

namespace UI.Interfaces.Data
{
    /// <summary>The facade's play-list pane (UI.Navigation.ViewModels.Tree.PlayListViewModel).</summary>
    public interface IPlayListViewModel : IDisposable
    {
    }
}
