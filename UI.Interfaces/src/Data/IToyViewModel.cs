using System.Collections.Generic;
using System.ComponentModel;

using GARSALIA.Core;
using GARSALIA.Data.Framework;

using UI.Interfaces.Managers;
using UI.Interfaces.InstrumentInterfaces;

namespace UI.Interfaces.Data
{
    /// <summary>
    /// All viewmodels should implement this interface.
    /// </summary>
    public interface IToyViewModel : ITreeNodeDescriptor, INotifyPropertyChanged, IExposeToy
    {
        /// <summary>
        /// Force the viewmodel to retransform its internal data to create the Toy. 
        /// Also raises property changed events for bindable members to refresh the UI.
        /// </summary>
        void OnComputed();

        /// <summary>
        /// Call the backer toy's OnContainerContentsChanged method.
        /// </summary>
        void AdornerChanged();

        /// <summary>
        /// Set the internal data from the underlying toy, and update the iterative 
        /// information in derived models.
        /// </summary>
        /// <param name="toy">The newly computed underlying class.</param>
        /// <param name="facade">The newly computed facade.</param>
        void RestoreContext(Toy toy, IFacade facade);

        /// <summary>
        /// Perform "initialization" in a delayed fashion, to prevent possible 
        /// multithreading conflicts.
        /// </summary>
        void Restore();

        /// <summary>
        /// Dispose of any resources and unneeded inventory.
        /// </summary>
        /// <param name="facade">The new facade to be used for method.</param>
        /// <param name="hasGraphics">True if some of the Toys have new graphics.</param>
        void Dispose(IFacade facade, bool hasGraphics = false);

        /// <summary>
        /// Event Manager for Toy View Models
        /// </summary>
        EventManager<ToyVmEvent> EventManager { get; }

        /// <summary>
        /// True if the name of this Toy has been changed by the user
        /// </summary>
        bool NameChangedByUser { get; set; }

        /// <summary>
        /// Returns all tree items relying on this item to compute
        /// </summary>
        /// <remarks>
        /// Recursively evaluates all DependedOn items
        /// </remarks>
        /// <param name="safety">Safety object to prevent infinite recursion</param>
        /// <returns>All items that depend on this one</returns>
        HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null);

        /// <summary>
        /// Gets or sets if the item is highlighted
        /// </summary>
        bool IsGraphicallyHighlighted { get; set; }

        /// <summary>
        /// Method to set the graphical highlight
        /// </summary>
        /// <param name="val">True if highlight</param>
        void SetGraphicallyHighlighted(bool val);

        /// <summary>
        /// True if we are currently inside a VM graphics context
        /// </summary>
        bool IsGraphicalContext { get; set; }

        /// <summary>
        /// Gets or sets if the item is selected
        /// </summary>
        bool IsGraphicallySelected { get; set; }

        /// <summary>
        /// Gets the facade of this VM.
        /// </summary>
        IFacade Facade { get; }

        /// <summary>
        /// Broadcast a property changed notification without hard-coding the property name
        /// </summary>
        /// <param name="propName">Property that has changed</param>
        void RaisePropertyChanged(string propName);

        /// <summary>
        /// Called whenever <see cref="ITreeNodeDescriptor.IsComputing"/> value changes.
        /// </summary>
        void ComputingChanged();
    }
}
