using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This class encapsulates the results of a single observation.  
    /// </summary>
    [Serializable()]
    public class Observation : MetrologyBuildingToy, INVector
    {
        /// <summary>Prescribed slot holding the observing instrument (callers use both names).</summary>
        public enum Ids { ChildInstrument = 4 }
        public enum Tag { INSTRUMENT = Ids.ChildInstrument }

        /// <summary>
        /// Environment readings are nullable so that "not recorded" can be told apart from a
        /// reading of zero.
        /// </summary>
        private double? temperature;
        private double? pressure;
        private double? humidity;
        private double? samplingRms;
        private TargetOffsets offsets = new TargetOffsets();
        /// <summary>
        /// Defaults to local time at creation. Set() overwrites it when copying.
        /// </summary>
        private DateTime timeStamp = DateTime.Now;

        /// <summary>
        /// Constructor
        /// </summary>
        public Observation()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="source"></param>
        public Observation(Observation source)
        {
            Set(source);
        }

        /// <summary>
        /// Sets this observation's values from an observation
        /// </summary>
        /// <param name="source"></param>
        public void Set(Observation source)
        {
            // Set copies the time stamp, offsets, name, temperature, pressure, humidity and
            // SamplingRms. The instrument child is not copied.
            TimeStamp = new DateTime(source.TimeStamp.Ticks);
            Temperature = source.Temperature;
            Pressure = source.Pressure;
            Humidity = source.Humidity;
            SamplingRms = source.SamplingRms;
            Offsets = new TargetOffsets(source.Offsets);
            // Throws if source.Name is null.
            Name = string.Copy(source.Name);
        }

        /// <summary>
        /// Gets or sets the time of the observation
        /// </summary>
        public DateTime TimeStamp
        {
            get => timeStamp;
            set => timeStamp = value;
        }

        /// <summary>
        /// Gets or sets the offsets to a target.  
        /// </summary>
        /// <remarks>
        /// This is subject to bucket settings requirements. 
        /// If the unit values are not supplied (ProbingDirection), then applying the offsets is not possible.
        /// </remarks>
        public TargetOffsets Offsets
        {
            get => offsets;
            set => offsets = value;
        }

        /// <summary>
        /// Gets or sets the temperature at the time of the observation
        /// </summary>
        public double? Temperature
        {
            get { return temperature; }
            set { temperature = value; }
        }

        /// <summary>
        /// Gets or sets the pressure at the time of the observation
        /// </summary>
        public double? Pressure
        {
            get { return pressure; }
            set { pressure = value; }
        }

        /// <summary>
        /// Sets or gets the humidity at the time of the observation
        /// </summary>
        public double? Humidity
        {
            get { return humidity; }
            set { humidity = value; }
        }

        /// <summary> 
        /// Gets or sets the RMS measurement noise of the sampling (collecting) of the observation (a standard deviation of its error)
        /// A laser tracker does something like average 5 samples. The average does not have the standard deviation of the errors
        /// but it is less. The value added to this value is the noise expected when taking a sample of one.  The ObservationUseOptions
        /// can be used to scale the computation with respect to this value.
        /// </summary>
        public double? SamplingRms
        {
            get { return samplingRms; }
            set { samplingRms = value; }
        }

        /// <summary>
        /// This function scales whatever was the observation.
        /// </summary>
        /// <param name="s"></param>
        public virtual void Scale(double s)
        {
            // Offsets and SamplingRms are lengths, so they scale with a unit change. Temperature,
            // pressure and humidity are left alone.
            Offsets?.Scale(s);
            if (SamplingRms.HasValue)
                SamplingRms = SamplingRms * s;
        }

        /// <summary>
        /// This function is to support the implementaion of prescribed children
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby result = null;
            // Only the instrument slot is handled here. Any other id falls through to the base
            // class.
            if (id == (int)Ids.ChildInstrument)
                result = new Cubby(id);                 // just add the cubby. The receiver might add a target.

            if (result != null)
                AddChildWithoutToy(result);
            else
                result = base.MakePrescribedChild(id);
            return result;
        }

        public Instrument GetInstrument()
        {
            var target = GetPrescribedChild((int)Ids.ChildInstrument);
            return target?.GetToy() as Instrument;
        }

        /// <summary>
        /// Sets or adds the instrument for this observation
        /// </summary>
        /// <param name="inst"></param>
        public void SetInstrument(Instrument inst)
        {
            // Creates the instrument cubby if it is absent, then attaches the instrument,
            // replacing any attached before.
            GetPrescribedChildOrAdd((int)Ids.ChildInstrument).AttachToy(inst);
        }

        /// <summary>
        /// Removes the existing instrument, if one is present
        /// </summary>
        public void RemoveInstrument()
        {
            // Ensures the cubby exists, so calling this with no instrument leaves an empty cubby
            // behind.
            GetPrescribedChildOrAdd((int)Ids.ChildInstrument)?.DetachToy();
        }

        public virtual NVector GetNVector()
        {
            // The base observation holds no coordinates. Subclasses such as ObservationXyz
            // override this, so null means "no point".
            return null;
        }

        public virtual NUnitVector GetProbingDirection()
        {
            return null;
        }

        public virtual NUnitVector GetApproachDirection()
        {
            return null;
        }

        /// <summary>
        /// Null when the parent is not an ObservationBucket.
        /// </summary>
        public ObservationBucket GetObservationBucket()
        {
            return GetParent() as ObservationBucket;
        }

        public TargetToy GetTarget()
        {
            // The chain runs observation, then bucket, then target. A missing link at any level
            // gives null.
            return GetObservationBucket()?.GetTarget();
        }

    }
}
