using System;
using System.Collections.Generic;

namespace UI.Interfaces.Data
{
    /// <summary>A property panel (UI.Navigation.ViewModels.PropertyPanelViewModelBase): the drawing editor loads its selection into one.</summary>
    public interface IPropertyPanel : IMultiPanel, IDisposable
    {
        void LoadItems(IEnumerable<object> toLoad);
    }
}
