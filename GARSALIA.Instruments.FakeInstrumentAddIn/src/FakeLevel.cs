/*
 * Simulates a level (inclination) sensor for the host. SetParent must run first: it stores the
 * owning add-in and builds the measure and monitor parameter sets that the accessors hand out and
 * update by name. MeasureLevel builds a transform from a small random tilt about x and y, waits
 * half a second, and passes that transform to the handler saved by RegisterLevelEventHandler, with
 * HUD status messages before and after. StartLevelMonitor returns false, ReadLevel returns fixed
 * values, and level compensation reports as available but off.
 */
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using System.Threading;
using System.Timers;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    internal class FakeLevel : LevelAddInView
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorTrackerLevel");

        /// <summary>
        /// Set only by RegisterLevelEventHandler. MeasureLevel calls it without a null check, so a
        /// handler must be registered before any level measurement. OnLevelConditionsChanged does
        /// nothing while it is null.
        /// </summary>
        private LevelHostEventHandlers _hostLevelEventHandlers = null;

        private FakeInstrumentAddIn parent;
        /// <summary>
        /// Besides storing the parent, this creates both parameter sets up front. Each creator
        /// returns early when its set already exists, so repeat calls keep whatever values the host
        /// has set.
        /// </summary>
        public void SetParent(FakeInstrumentAddIn _parent)
        {
            this.parent = _parent;
            this.CreateLevelMeasureParameters();
            this.CreateLevelMonitorParameters();
        }

        public override bool Connect()
        {
            return true;
        }

        #region Level

        public override string GetLevelName()
        {
            return "Simulated Inclination Sensor";
        }

        /// <summary>
        /// The measure set holds only a name and no parameters, so copying or updating it moves
        /// just the name.
        /// </summary>
        private void CreateLevelMeasureParameters()
        {
            if (this.measureLevel == null)
            {
                this.measureLevel = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
                this.measureLevel.name = "No Parameters Required";
            }
        }

        public override bool CanMeasureLevel(out InstrumentAction LevelMeasureParams)
        {
            this.CreateLevelMeasureParameters();
            // A new action object is returned, but the parameter objects are added by reference,
            // so changes made to them also reach the stored set.
            LevelMeasureParams = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
            LevelMeasureParams.name = this.measureLevel.name;
            foreach (InstrumentActionParameter p in this.measureLevel.parameters)
            {
                LevelMeasureParams.parameters.Add(p);
            }
            return true;
        }

        public override bool SetLevelMeasureParameters(InstrumentAction LevelMeasureParameters)
        {
            this.CreateLevelMeasureParameters();
            this.measureLevel.name = LevelMeasureParameters.name;
            // Values are copied with SetEqualTo into the stored parameters looked up by name, so
            // the stored objects keep their identity and only their values change.
            foreach (InstrumentActionParameter p in LevelMeasureParameters.parameters)
            {
                this.measureLevel.GetParameterByName(p.name).SetEqualTo(p);
            }
            return true;
        }

        public override InstrumentAction GetLevelMeasureParameters()
        {
            this.CreateLevelMeasureParameters();
            return this.measureLevel;
        }

        public override bool MeasureLevel(InstrumentAction measureLevelParams)
        {
            parent.SendHUDStatusMsg(hudStatusType.measuring, "Measuring Level");
            // A fresh tilt offset is drawn for x and y on each call, so successive level
            // measurements differ slightly.
            double offsetRxDeg = Globals.Rand.GetDouble(0.001, 0.005);
            double offsetRyDeg = Globals.Rand.GetDouble(0.001, 0.005);
            #region CodeForLevelComp
            NVector x = new NVector();
            NVector z = new NVector(0.0, 0.0, 5);
            NAngleVector alpha = new NAngleVector(offsetRxDeg, offsetRyDeg, 0.0);
            NTransform t = new NTransform();
            // The rotation built from the two offsets is the transform t that is logged and later
            // sent to the host.
            t.SetRotation(alpha);
            t.MultiplyRot(z, x);
            logger.Debug("Resulting gravity transform: " + t.ToString());
            #endregion
            // Blocks the calling thread for 500 ms to imitate measuring time before the result is
            // raised.
            this.InsertDelay(500);
            this._hostLevelEventHandlers.OnLevelMeasurement(t);
            parent.SendHUDStatusMsg(hudStatusType.ready, "");
            return true;
        }

        public override bool AbortMeasureLevel()
        {
            return false;
        }

        #endregion

        #region LevelMonitor

        /// <summary>
        /// The monitor defaults are a 10 ms interval, allowed from 1 to 600000 ms, and a 0.001
        /// degree threshold, allowed from 0.00001 to 45.
        /// </summary>
        private void CreateLevelMonitorParameters()
        {
            if (this.monitorLevel == null)
            {
                this.monitorLevel = new InstrumentAction(InstrumentAction.AcType.LevelMonitor);
                this.monitorLevel.name = "Simulated Inclination Monitor Parameters";
                ActionParamDoubleWithRange periodparam = new ActionParamDoubleWithRange("IntervalMS", 10.0, 1.0, 600000.0, InstrumentActionParameter.UnitType.time_milliSec);  // value,Min,Max
                this.monitorLevel.parameters.Add(periodparam);
                ActionParamDoubleWithRange thresholdparam = new ActionParamDoubleWithRange("ThresholdDeg", 0.001, 0.00001, 45, InstrumentActionParameter.UnitType.angle);  // value,Min,Max
                this.monitorLevel.parameters.Add(thresholdparam);
            }
        }

        public override bool CanMonitorLevel(out InstrumentAction LevelMonitorParams)
        {
            this.CreateLevelMeasureParameters();
            LevelMonitorParams = new InstrumentAction(InstrumentAction.AcType.LevelMeas);
            LevelMonitorParams.name = this.measureLevel.name;
            foreach (InstrumentActionParameter p in this.monitorLevel.parameters)
            {
                LevelMonitorParams.parameters.Add(p);
            }
            return true;
        }

        public override bool SetLevelMonitorParameters(InstrumentAction LevelMonitorParameters)
        {
            this.CreateLevelMonitorParameters();
            this.monitorLevel.name = LevelMonitorParameters.name;
            foreach (InstrumentActionParameter p in LevelMonitorParameters.parameters)
            {
                this.monitorLevel.GetParameterByName(p.name).SetEqualTo(p);
            }
            return true;
        }

        public override InstrumentAction GetLevelMonitorParameters()
        {
            this.CreateLevelMeasureParameters();
            return this.monitorLevel;
        }

        public override bool StartLevelMonitor(InstrumentAction monitorLevelParams)
        {
            return false;
        }

        public override bool AbortLevelMonitor()
        {
            return true;
        }

        public override bool HasLevelCompensation(string forThisModelID)
        {
            return true;
        }

        public override bool IsLevelCompOn()
        {
            return false;
        }

        public override bool ToggleLevelCompensation(bool on)
        {
            return true;
        }

        public override bool SendsLevelChangedEvents()
        {
            return false;
        }

        #endregion
        #region nonsettoolkit
        /// <summary>
        /// These readings are constants, independent of the random tilt that MeasureLevel produces.
        /// </summary>
        public override bool ReadLevel(out double levelX, out double levelY)
        {
            levelX = 0.0023;
            levelY = 0.0017;
            return true;
        }
        #endregion

        public override void RegisterLevelEventHandler(LevelHostEventHandlers handler)
        {
            this._hostLevelEventHandlers = handler;
        }

        public void OnLevelConditionsChanged(LevelData level)
        {
            this._hostLevelEventHandlers?.OnLevelChanged(level);
        }

        /// <summary>
        /// The timer raises Elapsed on a pool thread, and the handler sets the event that releases
        /// the blocked caller. The timer repeats by default, so disposing it after the first signal
        /// is what stops further firing.
        /// </summary>
        private void InsertDelay(int ms)
        {
            AutoResetEvent waiter = new AutoResetEvent(false);
            System.Timers.Timer delayTimer = new System.Timers.Timer(ms);
            delayTimer.Elapsed += delegate (object sender, ElapsedEventArgs args)
            {
                waiter.Set();
            };
            delayTimer.Start();

            waiter.WaitOne();
            delayTimer.Dispose();
        }
    }
}
