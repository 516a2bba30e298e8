/*
 * Declares how the property panel is filled: LoadItems takes the objects to show, and
 * UpdateForToySwap carries the panel from an old toy view model to a new one.
 */
using System;
using System.Collections.Generic;

namespace UI.Interfaces.Data
{
    /// <summary>The facade's property panel (UI.Navigation.ViewModels.PropertyMapViewModel).</summary>
    public interface IPropertyMap : IMultiPanel, IDisposable
    {
        void LoadItems(IEnumerable<object> toLoad);
        void UpdateForToySwap(IToyViewModel oldVm, IToyViewModel newVm);
    }
}
