using System.AddIn.Pipeline;
using GARSALIA.Core;

using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    /// <summary>
    /// Levelling capability: one-off measurement, monitoring and compensation.
    /// </summary>
    [AddInBase]
    public abstract class LevelAddInView
    {
        /// <summary>
        /// Always need to be able to ask if add in running
        /// </summary>
        public bool Alive { get { return true; } }
        protected InstrumentAction measureLevel;
        protected InstrumentAction monitorLevel;

        public abstract bool Connect();

        public abstract string GetLevelName();

        #region Level Measurement
        
        public abstract bool CanMeasureLevel(out InstrumentAction measureLevelParams);

        public abstract InstrumentAction GetLevelMeasureParameters();

        public abstract bool SetLevelMeasureParameters(InstrumentAction driveToPointParameters);

        public abstract bool MeasureLevel(InstrumentAction measureLevelParams);

        public abstract bool AbortMeasureLevel();

        #endregion// Level Measurement
        
        #region Level Monitoring
        
        public abstract bool CanMonitorLevel(out InstrumentAction monitorLevelParams);

         public abstract InstrumentAction GetLevelMonitorParameters();

         public abstract bool SetLevelMonitorParameters(InstrumentAction driveToPointParameters);

        public abstract bool StartLevelMonitor(InstrumentAction monitorLevelParams);

        public abstract bool AbortLevelMonitor();

       #endregion// Level Monitoring
        
        #region Compensation

       /// <summary>
       /// True IFF the instrument has some compensation
       /// </summary>
       /// <param name="forThisModelID">Some add-in instruments may have this data during construction, so requiring the page model ID here is +only+ to support PPM calculations
       /// and internal synchronizations</param>
       /// <returns></returns>
        public abstract bool HasLevelCompensation(string forThisModelID);

        public abstract bool IsLevelCompOn();

        public abstract bool ToggleLevelCompensation(bool on);

        #endregion// Compensation
        
        #region Events
        /// <summary>
        /// When false, the host has to poll ReadLevel.
        /// </summary>
        public abstract bool SendsLevelChangedEvents();

        public abstract bool ReadLevel(out double levelX, out double levelY);

        /// <summary>
        /// Base class must be C# facing UI, during construction you supply required events;
        /// otherwise we run a pretty serious risk of losing events that were fired on/before Connect().
        /// </summary>
        /// <param name="handler"></param>
        public abstract void RegisterLevelEventHandler(LevelHostEventHandlers handler);

        #endregion //Events
    }
}
