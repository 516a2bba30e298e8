/*
 * Level contract: the add-in measures level once or monitors it over time, each through a
 * Can/Get/Set/action/Abort set of methods on InstrumentAction parameters. It can also read the
 * current X and Y level directly and switch level compensation. Readings reach the host through
 * the ILevelEventHandler given to RegisterLevelEventHandler, as LevelData for changes and as an
 * NTransform for a measurement.
 */
using System.AddIn.Contract;
using GARSALIA.Core;

namespace GARSALIA.Instruments.Contract
{
    public interface ILevel : IContract
    {
        bool Alive { get; }
        bool Connect();
        string GetLevelName();
        bool CanMeasureLevel(out InstrumentAction measureLevelParams);
        InstrumentAction GetLevelMeasureParameters();
        bool SetLevelMeasureParameters(InstrumentAction driveToPointParameters);
        bool MeasureLevel(InstrumentAction measureLevelParams);
        bool AbortMeasureLevel();
        bool CanMonitorLevel(out InstrumentAction monitorLevelParams);
        InstrumentAction GetLevelMonitorParameters();
        bool SetLevelMonitorParameters(InstrumentAction levelMonitorParameters);
        bool StartLevelMonitor(InstrumentAction monitorLevelParams);
        bool AbortLevelMonitor();
        /// <summary>
        /// Unlike the other queries, this one is asked for a given model ID.
        /// </summary>
        bool HasLevelCompensation(string forThisModelID);
        bool IsLevelCompOn();
        bool ToggleLevelCompensation(bool on);
        bool SendsLevelChangedEvents();
        bool ReadLevel(out double levelX, out double levelY);
        void RegisterLevelEventHandler(ILevelEventHandler handlerHostObj);
    }

    public interface ILevelEventHandler : IContract
    {
        void OnLevelChanged(LevelData levelData);
        void OnLevelMeasurement(NTransform levelMeas);
    }
}
