/*
 * A refreshable, disposable selector bound to a measurement manager, with commands for setting a
 * mode and for projection plane clicks.
 */
using System;
using System.Windows.Input;
using UI.Interfaces.Managers;

namespace UI.Interfaces.Data {
    public interface IProjectionPlaneSelector : IRefreshable, IDisposable {
        IMeasurementManager DataContext { get; }
        ICommand SetMode { get; }
        ICommand OnProjectionPlaneClicked { get; }
    }
}
