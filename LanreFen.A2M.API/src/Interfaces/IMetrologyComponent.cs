using FennoVan.Communication.Messaging.Services.Metrology;
using LanreFen.A2M.API.Model;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.StatusObjects;
using System;
using System.Threading;
using System.Threading.Tasks;
using AppContext = FennoVan.Communication.Messaging.Services.Metrology.AppContext;

namespace LanreFen.A2M.API.Interfaces
{
    /// <summary>
    /// Interface for the metrology client component.
    /// </summary>
    public interface IMetrologyComponent : IDisposable
    {
        /// <summary>
        /// Gets a collection of <see cref="MetrologyProject"/>s.
        /// </summary>
        MetrologyProjects Projects { get; }

        /// <summary>
        /// Gets a collection of <see cref="MetrologyMeasurement"/>s.
        /// </summary>
        MetrologyMeasurements Measurements { get; }

        /// <summary>
        /// Determines if we can run the external metrology application.
        /// </summary>
        bool CanRunMetrologyExternalComponent { get; }

        /// <summary>
        /// Connects to the external measuring tool; the returned Success reports the outcome, and
        /// the token can cancel the attempt.
        /// </summary>
        Task<Success> Connect(CancellationToken token);

        event EventHandler<EventArgs> OnCleanUp;

        event EventHandler<EventArgs> OnExit;

        event EventHandler<SaveEventArgs> OnSave;

        event EventHandler<LoadEventArgs> OnLoad;

        /// <summary>
        /// The handler's argument is the AppContext itself rather than an EventArgs subclass.
        /// </summary>
        event EventHandler<AppContext> OnSwitchContext;

        void Notify(StatusObject status);

        void SetLoadFinished();

        /// <summary>
        /// Marks the start of loading the named file; pair each call with SetLoadFinished so
        /// loading does not appear to run on.
        /// </summary>
        void SetLoadingStart(string fileName);

        /// <summary>
        /// Asks for a switch to the given context; OnSwitchContext carries the context that
        /// subscribers should act on.
        /// </summary>
        void RequestContextSwitch(AppContext context);
    }
}
