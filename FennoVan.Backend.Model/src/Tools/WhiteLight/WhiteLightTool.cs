/*
 * Base for white light scanner tools. It owns a projector, a camera list and a sensor as child
 * items, plus scanner settings and an IP address. The default constructor creates and parents only
 * the projector, so cameras and sensor come from subclasses. The data constructor rebuilds all
 * children through the converter. Children follow the tool through initialization, deletion and
 * top-down iteration, each after the base call. Settings changes schedule an update; IP address
 * changes do not.
 */
using System;
using System.Collections.Generic;
using System.Net;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Logging;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Sensors.WhiteLight;
using FennoVan.Core.Data.Sensors.Settings;

namespace FennoVan.Backend.Model.Tools.WhiteLight
{
    [TypeMapping(typeof (Core.Data.Tools.WhiteLight.WhiteLightTool))]
    public class WhiteLightTool : TargetTool
    {
        private Core.Data.Tools.WhiteLight.WhiteLightSettings _settings;
        private IPAddress                                     _ipAddress;
        /// <summary>
        /// Filled by subclass constructors or by the data constructor. List order is the order used
        /// for conversion, initialization and iteration.
        /// </summary>
        public List<Camera> Cameras { get; } = new List<Camera>();

        internal WhiteLightTool(IModelManager modelManager)
            : base(modelManager)
        {
            Projector          = modelManager.Create<Projector>();
            Projector.PhysicalParent = this;
            ModelManager.ScheduleUpdate(this);
        }

        internal WhiteLightTool(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            Core.Data.Tools.WhiteLight.WhiteLightTool whiteLightTool = item as Core.Data.Tools.WhiteLight.WhiteLightTool;
            if (whiteLightTool == null)
            {
                // Non-white-light data leaves Sensor, Projector, settings and address unset, and
                // the camera list empty.
                return;
            }
            if (whiteLightTool.Sensor != null)
            {
                Sensor = converter.Create<WhiteLightSensor>(whiteLightTool.Sensor);
            }
            else
            {
                // A missing sensor is logged and replaced with a new one, so white light data
                // always yields a non-null Sensor.
                Logger.Get(this).Warn(_ => _("Whitelight sensor is null, creating a new one for tool " + Name));
                Sensor = modelManager.Create<WhiteLightSensor>();
            }
            _settings          = whiteLightTool.Settings;
            // A null address in the data is replaced with a fixed default address rather than left
            // null.
            _ipAddress         = whiteLightTool.IpAddress ?? new IPAddress(new byte[]{192,168,0,1} );
            Projector          = converter.Create<Projector>(whiteLightTool.Projector);

            foreach (Core.Data.Tools.WhiteLight.Camera camera in whiteLightTool.Cameras)
            {
                // Cameras are converted in the data item's order.
                Cameras.Add(converter.Create<Camera>(camera));
            }
        }

        public override string DefaultName => "White Light Tool";

        public WhiteLightSensor Sensor { get; protected set; }

        public Core.Data.Tools.WhiteLight.WhiteLightSettings Settings
        {
            get { return _settings; }
            set
            {
                // Set returns whether the value changed, and only then is an update scheduled.
                // Assigning the same settings again schedules nothing.
                if(Set(ref _settings, value, nameof(Settings)))
                {
                    ModelManager.ScheduleUpdate(this);
                }
            }
        }

        public IPAddress IpAddress
        {
            get { return _ipAddress; }
            set { Set(ref _ipAddress, value, nameof(IpAddress)); }
        }

        /// <summary>
        /// Get-only; assigned only in the constructors.
        /// </summary>
        public Projector Projector { get; }

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }
        protected override void OnInitializing(bool publish)
        {
            // Initializes the base first, then each camera, the sensor and the projector, all with
            // the same publish flag.
            base.OnInitializing(publish);
            foreach (Camera camera in Cameras)
            {
                camera.InitializeInternal(publish);
            }
            Sensor.InitializeInternal(publish);
            Projector.InitializeInternal(publish);
        }
        protected override void OnDeleting()
        {
            // Deletes the base first, then each camera, the sensor and the projector.
            base.OnDeleting();
            foreach (Camera camera in Cameras)
            {
                camera.DeleteInternal();
            }
            Sensor.DeleteInternal();
            Projector.DeleteInternal();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            // Visits the tool through the base before its children: cameras in list order, then
            // the sensor, then the projector.
            base.IterateAllTopDown(actionOnItem);
            foreach (Camera camera in Cameras)
            {
                camera.IterateAllTopDown(actionOnItem);
            }
            Sensor.IterateAllTopDown(actionOnItem);
            Projector.IterateAllTopDown(actionOnItem);
        }

        public override MeasurementSettings CreateAppropriateMeasurementSettings()
        {
            return new Core.Data.Sensors.WhiteLight.WhiteLightMeasurementSettings();
        }

        public override void AssignGraphics(List<VisualItem> shapes)
        {
            base.AssignGraphics(shapes);
            // Schedules a model update after the base has taken the shapes.
            ModelManager.ScheduleUpdate(this);
        }

        /// <summary>
        /// Places a camera at cameraLocation with its Z axis pointing back toward the origin. When
        /// X is zero, that Z axis has no X component, so UnitX can serve as the X axis. Otherwise
        /// UnitY is used as the Y axis. For example, (0, 0, 500) gives Z axis (0, 0, -1) with UnitX
        /// as the X axis. (100, 0, 500) takes the UnitY branch, and since its Z axis lies in the
        /// X-Z plane, UnitY is perpendicular to it.
        /// </summary>
        public Transform GetCameraTransform(Point cameraLocation)
        {
            if (BfMath.IsZero(cameraLocation.X))
            {
                return Transform.CreateFromOriginZAxisXAxis(cameraLocation, -cameraLocation.ToNormal(),
                                                            NormalVector.UnitX);
            }
            return Transform.CreateFromOriginZAxisYAxis(cameraLocation, -cameraLocation.ToNormal(),
                                                        NormalVector.UnitY);
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            // Projector, sensor and cameras are converted into data children. Cameras are appended
            // to the item's existing Cameras list, and the base conversion runs for any item type.
            Core.Data.Tools.WhiteLight.WhiteLightTool tool = item as Core.Data.Tools.WhiteLight.WhiteLightTool;
            if (tool != null)
            {
                tool.Settings = Settings;
                tool.IpAddress = IpAddress;
                tool.Projector = converter.Convert<Core.Data.Tools.WhiteLight.Projector>(Projector);
                tool.Sensor = converter.Convert<Core.Data.Sensors.WhiteLight.WhiteLightSensor>(Sensor);

                foreach (Camera camera in Cameras)
                {
                    tool.Cameras.Add(converter.Convert<Core.Data.Tools.WhiteLight.Camera>(camera));
                }
            }
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // A change by name to Settings schedules an update, as the setter does; a change to
            // IpAddress is only stored.
            switch (propertyName)
            {
                case nameof(Settings):
                    _settings = (Core.Data.Tools.WhiteLight.WhiteLightSettings)newValue;
                    ModelManager.ScheduleUpdate(this);
                    break;
                case nameof(IpAddress):
                    _ipAddress = (IPAddress)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
