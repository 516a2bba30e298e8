/*
 * Models a probe tip with shaft length and diameter, ball radius, virtual and touch-trigger flags,
 * a serial number and a tip offset transform. The tip offset follows the shaft length: changing
 * ShaftLength, locally or through a property message, rebuilds TipOffset from TipOffsetFor. Every
 * TipOffset change records in OffsetDifference the transform from the old offset to the new one.
 * Geometry-related changes schedule a model update, while the touch-trigger flag and serial number
 * only store their value. Values are copied from the data tip on load, with the offset taken as
 * stored rather than recomputed, and are written back in Convert.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Tools.Tracker.Alrinor;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data.Collision;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Tools
{
	[TypeMappingAttribute(typeof(FennoVan.Core.Data.Tools.Tip))]
    public class Tip : PhysicalItem
    {
		
        private bool _isVirtual;
        private bool _isTouchTrigger;

        /// <summary>
        /// Starts as identity and is never read from or written to the data tip; only TipOffset
        /// changes set it. If the old offset is identity, the difference equals the new offset.
        /// </summary>
        public Transform OffsetDifference { get; set; } = Transform.Identity;


        /// <summary>
        /// Matches the default shaft length of 100 below, so a new tip starts with a consistent
        /// offset.
        /// </summary>
        private Transform _tipOffset = TipOffsetFor(100);
        private double _shaftLength = 100;
		private double _shaftDiameter = 3;
        private double _ballRadius = 3;
		private string _serialNumber = "";

		internal Tip(IModelManager modelManager) : base(modelManager)
		{
            // New tips get a capsule collider, and an update is scheduled right away for the
            // default dimensions.
            ColliderType = ColliderType.Capsule; 
            ModelManager.ScheduleUpdate(this);
       }

		internal Tip(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
		{
			if (!(item is FennoVan.Core.Data.Tools.Tip tip)) return;
		    _shaftDiameter = tip.ShaftDiameter;
			_shaftLength = tip.ShaftLength;
			_ballRadius = tip.BallRadius;
			_isTouchTrigger = tip.IsTouchTrigger;
			_serialNumber = tip.SerialNumber;
			_isVirtual = tip.IsVirtual;
			// Taken as stored in the data, not recomputed from the shaft length.
			_tipOffset = tip.TipOffset;
		}

		public override string DefaultName { get { return "Tip"; } }

		public override bool CanDrag
		{
			get { return false; }
			// Assignments are ignored, so CanDrag always reads false.
			set { }
		}

		public Transform TipOffset
		{
			get { return _tipOffset; }
			set
			{
				Set(ref _tipOffset, value, (oldValue, newValue) =>
				{
					OffsetDifference = oldValue.Inverse() * newValue;
					ModelManager.ScheduleUpdate(this);
				}, nameof(TipOffset));
			}
		}

		public double ShaftLength
		{
			get { return _shaftLength; }
			// Setting ShaftLength rebuilds TipOffset, as the remote change path does.
			set
			{
				Set(ref _shaftLength, value, (oldValue, newValue) =>
				{
					// Goes through the TipOffset setter, so OffsetDifference is refreshed and that
					// setter schedules an update as well.
					TipOffset = TipOffsetFor(newValue);
					ModelManager.ScheduleUpdate(this);
				}, nameof(ShaftLength));
			}
		}

		/// <summary>
		/// The tip offset of a shaft of the given length, along the z axis of the probe tip offset.
		/// </summary>
		private static Transform TipOffsetFor(double shaftLength)
		{
			return FaceFactory.TProbeTipOffset * Transform.Create(0, 0, shaftLength, 0, 0, 0);
		}

		public double ShaftDiameter
		{
			get { return _shaftDiameter; }
			set { SetAndScheduleUpdate(ref _shaftDiameter, value, nameof(ShaftDiameter)); }
		}

		public double BallRadius
		{
			get { return _ballRadius; }
			set { SetAndScheduleUpdate(ref _ballRadius, value, nameof(BallRadius)); }
		}

        public bool IsVirtual
        {
			get { return _isVirtual; }
			set { SetAndScheduleUpdate(ref _isVirtual, value, nameof(IsVirtual)); }
		}

		public bool IsTouchTrigger
		{
			get { return _isTouchTrigger; }
			set { Set(ref _isTouchTrigger, value, nameof(IsTouchTrigger)); }
		}

		public string SerialNumber
		{
			get { return _serialNumber; }
			set { Set(ref _serialNumber, value, nameof(SerialNumber)); }
		}

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

		internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
		{
			if (item is FennoVan.Core.Data.Tools.Tip vTip)
			{
				vTip.ShaftDiameter = ShaftDiameter;
				vTip.ShaftLength = ShaftLength;
				vTip.BallRadius = BallRadius;
                vTip.IsTouchTrigger = IsTouchTrigger;
				vTip.SerialNumber = SerialNumber;
                vTip.IsVirtual = IsVirtual;
                vTip.TipOffset = TipOffset;
            }

			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(IsVirtual):
                    _isVirtual = (bool)newValue;
                    ModelManager.ScheduleUpdate(this);
                    break;
                case nameof(BallRadius):
                    _ballRadius = (double)newValue;
                    ModelManager.ScheduleUpdate(this);
                    break;
                case nameof(ShaftDiameter):
                    _shaftDiameter = (double)newValue;
                    ModelManager.ScheduleUpdate(this);                    
                    break;
                case nameof(TipOffset):
                    // Computed from the current offset before _tipOffset is overwritten; swapping
                    // these two lines would always make the difference identity.
                    OffsetDifference = TipOffset.Inverse() * (Transform)newValue;
                    _tipOffset = (Transform)newValue;
                    ModelManager.ScheduleUpdate(this);
                    break;
                case nameof(ShaftLength):
                    _shaftLength = (double)newValue;
                    // Uses the TipOffset setter, which also refreshes OffsetDifference.
                    TipOffset = TipOffsetFor(_shaftLength);
                    ModelManager.ScheduleUpdate(this);
                    break;
				// These two properties only store the value and schedule no update.
				case "IsTouchTrigger":
                    _isTouchTrigger = (bool)newValue;
                    break;
                case "SerialNumber":
                    _serialNumber = (string)newValue;
                    break;
                default:
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }       
    }
}
