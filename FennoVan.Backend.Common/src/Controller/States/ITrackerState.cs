/*
 * Tracker state contracts: weather data, status, lock and drive flags and the active tool, plus
 * the state of one tracker tool with offsets and selectable faces.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Common.Controller.States
{
    /// <summary>
    /// Defines the basic tracker state interface.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.States.IState" />
    public interface ITrackerState : IMachineState, IState
    {
        IWeatherInfo Weather { get; set; }

        TrackerState State { get; set; }

        bool Is6DValid { get; set; }

        /// <summary>
        /// IsLocked is read-only here, while the 6D-valid and driving flags can be set.
        /// </summary>
        bool IsLocked { get; }

        bool IsDriving { get; set; }

        ITrackerToolState ActiveTool { get; }

        /// <summary>
        /// The bool result tells whether the tool was set; faceIndex is nullable with a default of
        /// -1, so null and -1 are distinct inputs.
        /// </summary>
        bool TrySetActiveTool(TargetKey key, int? faceIndex = -1, bool isCompensated = true);
    }

    /// <summary>
    /// Defines the basic tracker tool state interface.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.States.IToolState" />
    /// <seealso cref="FennoVan.Backend.Common.Controller.States.IState" />
    public interface ITrackerToolState : IToolState, IState
    {
        double Offset { get; }

        double RadialOffset { get; }

        TargetKey TargetKey { get; }

        Transform ActiveFaceOffset { get; }

        /// <summary>
        /// ActivateFace selects a face by index, and ResetActiveFace undoes that selection;
        /// ActiveFaceOffset is the transform tied to the active face.
        /// </summary>
        void ActivateFace(int faceIndex);

        void ResetActiveFace();
    }
}
