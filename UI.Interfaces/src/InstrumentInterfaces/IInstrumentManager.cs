using System;
using System.Collections.Generic;
using System.ComponentModel;

using UI.Interfaces.Data;
using UI.Interfaces.Managers;

using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

namespace UI.Interfaces.InstrumentInterfaces
{
    /// <summary>
    /// An interface that describes a class that manages all aspects of instrument communication.
    /// </summary>
    public interface IInstrumentManager : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the camera that attempts to display all cameras from all instruments simultaneously.
        /// </summary>
        IInstrumentCamera InstrumentCamera { get; }

        /// <summary>
        /// Gets a list of all connected instruments.
        /// </summary>
        List<IInstrumentToyViewModel> ConnectedInstruments { get; }

        /// <summary>
        /// Gets or sets the primary instrument HUD model.
        /// </summary>
        IInstrumentToyViewModel PrimaryHudModel { get; set; }

        /// <summary>
        /// Update components of connected instruments to the containing Toy of an updated
        /// IMeasurementTarget.
        /// </summary>
        /// <param name="parents">The parents of the changed measurement targets.</param>
        void OnContainerContentsChanged (IEnumerable<Thing> parents);

        /// <summary>
        /// Determine if any IInstrumentModel is using the passed target, and if so,
        /// invoke OnMeasurementLimitReached.
        /// </summary>
        /// <param name="target">The measurement target that all instruments should test for in use property.</param>
        void OnMeasurementLimitChanged(IMeasurementTarget target);
    }
}
