using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Fitting;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
    public class Instrument : MetrologyBuildingToy , INVector
	{
		/// <summary>
		/// Placement and scale of the instrument in world space; replaced as a whole rather than
		/// changed in place.
		/// </summary>
		public NScalingTransform InstTrans { get; set; } = new NScalingTransform();
		private string interfacePlugInID;
		private string physicalInstrumentSerialNumber;

		private NetworkAlignmentUncertaintyProfile uncertaintyProfile;

		private bool hasBeenAligned = false;

		/// <summary>
		/// Gets/sets the most recent position update received from the instrument.
		/// </summary>
		private TargetToy lastPositionUpdate = new TargetToy();

		/// <summary>
		/// Gets/sets the most recent frame update received from the instrument.
		/// </summary>
		private NTransform lastFrameUpdate = new NTransform();

		/// <summary>
		/// Gets/sets the most recent scan line received from a laser tracker.
		/// </summary>
		private NScanLine lastScanLine = null;

		/// <summary>
		/// Gets/sets the most recent kinematic model of the instrument.
		/// </summary>
		private List<NTransform> lastKinematicModel = null;

		public override string DescriptiveName { get { return Strings.Instrument; } }

		public Instrument()
		{
			// New instruments start offset by (-24, 24, 0) in world coordinates.
			InstTrans.SetTranslation(new NVector(-24, 24, 0));
			InitializeNonSerializedData();
		}

		public double GetOverallInstrumentScale()
		{
			return this.InstTrans.GetScale();
		}

		public void SetOverallInstrumentScale(double s)
		{
			// Works on a copy and swaps it in, so readers holding the old transform never see a
			// half-changed one.
			var st = this.InstTrans.MakeCopy();
			st.RemoveScale();
			// Sets an absolute scale; a scale of 2 then 3 gives 3.
			st.InsertScale(s);
			this.InstTrans = st;
		}

		public void AddScaleToInstrument(double scaleFactor)
		{
			var st = this.InstTrans.MakeCopy();
			// Multiplies into the existing scale; a scale of 2 then 3 gives 6.
			st.PostMultiplyScale(scaleFactor);
			this.InstTrans = st;
		}

		public NVector MapPointToInstrumentCoordinates(NVector pointInWorld)
		{
			if (null == this.InstTrans) return null;

			// The inverse transform takes world points into instrument space.
			return !this.InstTrans * pointInWorld;
		}

		public NVector MapInstrumentPointToWorldCoordinates(NVector pointInInst)
		{
			if (null == this.InstTrans) return null;

			return this.InstTrans * pointInInst;
		}

		public bool HasMeasurements()
		{
			foreach (var w in this.WhoHoldsMe)
			{
				// Point clouds count as measurements here, though GetAllObservations returns
				// observations only.
				if ((w.Parent is Observation) || (w.Parent is MeasuredCloudToy)) return true;
			}

			return false;
		}

		public List<Observation> GetAllObservations()
		{
			var obs = new List<Observation>();

			foreach (var w in this.WhoHoldsMe)
			{
				var oObs = w.Parent as Observation;
				if (oObs != null)
				{
					obs.Add(oObs);
				}
			}

			return obs;
		}

		public ValueTuple<Observation, Observation> GetEarliestAndLatestObservation()
		{
			Observation oEarliest = null, oLatest = null;

			foreach (var w in this.WhoHoldsMe)
			{
				var oObs = w.Parent as Observation;
				if(oObs != null)
				{
					if (oEarliest == null || oObs.TimeStamp < oEarliest.TimeStamp)
					{
						oEarliest = oObs;
					}

					if (oLatest == null || oObs.TimeStamp > oLatest.TimeStamp)
					{
						oLatest = oObs;
					}
				}
			}

			return new ValueTuple<Observation, Observation>(oEarliest, oLatest);
		}
		
		public NetworkAlignmentUncertaintyProfile UncertaintyProfile
		{
			get { return uncertaintyProfile; }
			set { uncertaintyProfile = value; }
		}

		public string InterfacePlugInID
		{
			get { return interfacePlugInID; }
			set { interfacePlugInID = value; }
		}

		public string PhysicalInstrumentSerialNumber
		{
			get { return physicalInstrumentSerialNumber; }
			set { physicalInstrumentSerialNumber = value; }
		}

		public TargetToy LastPositionUpdate
		{
			get
			{
				return this.lastPositionUpdate;
			}
			set
			{
				// No locking necessary, but we're using Interlocked to issue the full memory barier
				Interlocked.Exchange(ref this.lastPositionUpdate, value);
			}
		}

		public NTransform LastFrameUpdate
		{
			get
			{
				return this.lastFrameUpdate;
			}
			set
			{
				// No locking necessary, but we're using Interlocked to issue the full memory barier
				Interlocked.Exchange(ref this.lastFrameUpdate, value);
			}
		}

		public NScanLine LastScanLine
		{
			get
			{
				return this.lastScanLine;
			}
			set
			{
				// No locking necessary, but we're using Interlocked to issue the full memory barier
				Interlocked.Exchange(ref this.lastScanLine, value);
			}
		}

		public List<NTransform> LastKinematicModel
		{
			get
			{
				return this.lastKinematicModel;
			}
			set
			{
				// No locking necessary, but we're using Interlocked to issue the full memory barier
				Interlocked.Exchange(ref this.lastKinematicModel, value);
			}
		}

		public bool HasBeenAligned
		{
			get { return hasBeenAligned; }
			set { hasBeenAligned = value; }
		}

		public void OnInstrumentMoved(NScalingTransform deltaTransform)
		{
			// Apply the transform effect to the last position update; this is to ensure continuity of the data,
			// otherwise if the instrument has moved and no new data arrives (which is almost always the
			// case when aiming a laser tracker by hand) it would keep an incorrect last position.

			TargetToy localPositionUpdate = this.LastPositionUpdate;

			// Changes the held position in place rather than replacing it, so the setter and its
			// barrier are not used here.
			localPositionUpdate.Point = deltaTransform * localPositionUpdate.Point;
		}

		// Initialize all members not persisted to disk.
		void InitializeNonSerializedData()
		{
		}

		// This method will get called after the deserialization process has completed.
		[OnDeserialized()]
		void OnDeserialized(StreamingContext context)
		{
			InitializeNonSerializedData();
		}

		public NVector GetNVector()
		{
			return this.InstTrans.GetTranslation();
		}
	}
}
