/*
 * Low-level tracker driver: on top of sensor measuring it binds a tracker state, points, drags and
 * homes the tracker, requests status updates, opens the OVC and connects or disconnects a TScan.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Math;
using FennoVan.Backend.Common.Controller.States;

namespace FennoVan.Backend.Common.Controller.LowLevel
{
    /// <summary>
    /// Defines the common low-level interface for any tracker controller (such as LaserTracker).
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.LowLevel.ILowLevelMachineController" />
    public interface ILowLevelTrackerController : ILowLevelSensorController, ILowLevelMachineController
    {
        /// <summary>
        /// Initialize hands the driver the tracker state it works against.
        /// </summary>
        void Initialize(ITrackerState state);

        Success InitializeTracker();

        /// <summary>
        /// The parameter name marks the point as given in tracker coordinates, while
        /// ITrackerController.PointAt takes a point without that qualifier.
        /// </summary>
        Success PointAt(Point pointInTracker);

        void RequestStatusUpdate();

        void Drag(Point pointInTracker);

        void OpenOvc();

        Success GoHome();

        Success ConnectTScanToTracker();

        Success DisconnectTScanFromTracker();
    }
}
