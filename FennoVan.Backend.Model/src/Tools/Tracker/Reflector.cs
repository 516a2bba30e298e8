/*
 * Models a tracker reflector with a tooling flag, three offsets, a reflector type and a tooling
 * type. The default constructor places it, adds a system CAD primitive and one face, and sets its
 * device type. The data constructor copies the same six values from a data reflector. HasTooling,
 * Type and ToolingType schedule a model update both in their setters and in OnPropertyChanged,
 * while the three offsets are only stored. Convert writes all six back before the base conversion.
 */
using FennoVan.Core.Data.Tools.Tracker;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Tools.Tracker.Alrinor;

namespace FennoVan.Backend.Model.Tools.Tracker
{
    [TypeMapping(typeof (Core.Data.Tools.Tracker.Reflector))]
    public class Reflector : TrackerTool
    {
        private bool _hasTooling;
        /// <summary>
        /// Both Offset and RadialOffset start at 38.1 for new reflectors; data items replace them.
        /// </summary>
        private double _offset = 38.1;
        private double _radialOffset = 38.1;
        private double _admOffset;

        private ReflectorType _type;
        /// <summary>
        /// New reflectors start with no tooling type.
        /// </summary>
        private ToolingType _toolingType = ToolingType.None;

        internal Reflector(IModelManager modelManager) : base(modelManager)
        {
            Transform = Transform.Create(0, 0, 400.0, 0, 0, -1.5707963267948966);
            Primitives.Add(ModelManager.CreateSystemCAD(SystemCadNames.Reflector_RRR_15));

            // Create faces for this equipment.
            Faces.Add(FaceFactory.CreateReflectorFace(modelManager, 0));
            DeviceType = LanreFen.FennoVan.Core.Data.DeviceType.Reflector;
        }

        internal Reflector(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            Core.Data.Tools.Tracker.Reflector tool = item as Core.Data.Tools.Tracker.Reflector;
            // An item that is not reflector data leaves all six fields at their defaults.
            if (tool == null)
            {
                return;
            }
            _hasTooling   = tool.HasTooling;
            _radialOffset = tool.RadialOffset;
            _offset       = tool.Offset;
            _admOffset    = tool.AdmOffset;
            _type         = tool.Type;
            _toolingType  = tool.ToolingType;
        }

        public override string DefaultName => "Reflector";

        public bool HasTooling
        {
            get { return _hasTooling; }
            // Tooling, Type and ToolingType use SetAndScheduleUpdate, while the offsets use plain
            // Set and schedule nothing.
            set { SetAndScheduleUpdate(ref _hasTooling, value, nameof(HasTooling)); }
        }

        public double RadialOffset
        {
            get { return _radialOffset; }
            set { Set(ref _radialOffset, value, nameof(RadialOffset)); }
        }

        public double Offset
        {
            get { return _offset; }
            set { Set(ref _offset, value, nameof(Offset)); }
        }

        public double AdmOffset
        {
            get { return _admOffset; }
            set { Set(ref _admOffset, value, nameof(AdmOffset)); }
        }

        public ReflectorType Type
        {
            get { return _type; }
            set { SetAndScheduleUpdate(ref _type, value, nameof(Type)); }
        }

        public ToolingType ToolingType
        {
            get { return _toolingType; }
            set { SetAndScheduleUpdate(ref _toolingType, value, nameof(ToolingType)); }
        }

        /// <summary>
        /// Passes this as Reflector, so the visitor's Reflector overload is chosen instead of one
        /// for a more general tool type.
        /// </summary>
        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            // Writes the reflector fields only when the item is reflector data; the base
            // conversion runs either way.
            Core.Data.Tools.Tracker.Reflector tool = item as Core.Data.Tools.Tracker.Reflector;
            if (tool != null)
            {
                tool.HasTooling   = HasTooling;
                tool.Offset       = Offset;
                tool.RadialOffset = RadialOffset;
                tool.AdmOffset    = AdmOffset;
                tool.Type         = Type;
                tool.ToolingType  = ToolingType;
            }
            base.Convert(converter, item);
        }

        /// <summary>
        /// Each name matches at most one block, so at most one field is written. An update is
        /// scheduled for the same three properties whose setters schedule one.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(HasTooling))
            {
                _hasTooling = (bool)newValue;
                ModelManager.ScheduleUpdate(this);
            }
            if (propertyName == nameof(Offset))
            {
                _offset = (double)newValue;
            }
            if (propertyName == nameof(RadialOffset))
            {
                _radialOffset = (double)newValue;
            }
            if (propertyName == nameof(AdmOffset))
            {
                _admOffset = (double)newValue;
            }
            if (propertyName == nameof(Type))
            {
                _type = (ReflectorType)newValue;
                ModelManager.ScheduleUpdate(this);
            }

            if (propertyName == nameof(ToolingType))
            {
                _toolingType = (ToolingType)newValue;
                ModelManager.ScheduleUpdate(this);
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
