/*
 * Holds one measurement's metadata: sensor, tool, measured object, type, time, batch and whether
 * it was simulated. Every property is settable so JSON can fill it through the empty constructor.
 */
using System;
using LanreFen.FennoVan.Core.Data.Measurements;
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Data
{
	[Serializable]
	public class RealMeasurementsInfo : IMeasurementInfo
	{
		[JsonConstructor]
		public RealMeasurementsInfo()
		{
			
		}

		public RealMeasurementsInfo(BfKey sensor, BfKey tool, BfKey measuredObject, MeasurementType type, bool simulated = false)
		{
			Sensor = sensor;
			Tool = tool;
			MeasuredObject = measuredObject;
			Type = type;
			Simulated = simulated;
			// Stamped with local clock time here; the other constructor takes the time from the
			// caller and leaves MeasuredObject null.
			Time = DateTime.Now;
		}

		public RealMeasurementsInfo(BfKey sensor, BfKey tool, DateTime time, MeasurementType type, bool simulated = false)
		{
			Sensor = sensor;
			Tool = tool;
			Time = time;
			Simulated = simulated;
			Type = type;
		}

		public DateTime Time { get; set; }

		public bool Simulated { get; set; }

		public BfKey Sensor { get; set; }

		public BfKey Tool { get; set; }

		public BfKey MeasuredObject { get; set; }
		
		public MeasurementType Type { get; set; }

		public BfKey BatchId { get; set; }
	}
}
