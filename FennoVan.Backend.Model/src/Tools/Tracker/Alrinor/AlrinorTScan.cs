/*
 * Models a tracker tool with one system CAD primitive and four fixed scanning faces. It also
 * carries scanner settings and a network address that move between the model and its stored data
 * item. The first constructor builds a new tool. The second rebuilds one from a data item and
 * reads the settings and address from it, while Convert writes them back. A change to Settings,
 * whether through the setter or through OnPropertyChanged, queues a model update through
 * ModelManager.ScheduleUpdate. An address change does not.
 */
using System;
using System.Collections.Generic;
using System.Net;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Sensors.Settings;
using FennoVan.Core.Data.Sensors.Tracker;
using FennoVan.Core.Data.Tools.Tracker.Alrinor;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Tools.Tracker.Alrinor
{
    /// <summary>
    /// Alrinor T-Scan model class. Contains the primitives, faces, settings, and ip address appropriate for this type
    /// </summary>
    [TypeMapping(typeof(Core.Data.Tools.Tracker.Alrinor.AlrinorTScan))]
    public class AlrinorTScan : TrackerTool
    {
        /// <summary>
        /// Starts non-null; the loading constructor or the Settings setter replaces it.
        /// </summary>
        private AlrinorTScanSettings _settings = new AlrinorTScanSettings();
        /// <summary>
        /// Fallback address until a stored or assigned one replaces it; the loading constructor
        /// reuses the same bytes when the stored address is null.
        /// </summary>
        private IPAddress _ipAddress = new IPAddress(new byte[] { 192, 168, 0, 1 });

        internal AlrinorTScan(IModelManager modelManager) : base(modelManager)
        {
            // Angles are in radians, so PI/4 and PI/2 turn the tool by 45 and 90 degrees.
            Transform = Transform.Create(0, 0, 500, Math.PI / 4.0, 0, Math.PI / 2.0);
            
            // 1 System CAD for the TScan 5
            Primitives.Add(ModelManager.CreateSystemCAD(SystemCadNames.Alrinor_TScan_5));
            
            // 4 Scanning faces
            Faces.Add(FaceFactory.CreateTScanFace1(modelManager));
            // Faces are added in FaceIndex order 0 to 3, so each face's list position matches its
            // index.
            Faces.Add(FaceFactory.CreateTScanFace2(modelManager));
            Faces.Add(FaceFactory.CreateTScanFace3(modelManager));
            Faces.Add(FaceFactory.CreateTScanFace4(modelManager));
            DeviceType = DeviceType.TSCAN;
            // The update is queued last, once the primitive, faces and device type are all set.
            ModelManager.ScheduleUpdate(this);
        }

        internal AlrinorTScan(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            // Only a stored AlrinorTScan carries settings and an address; for any other item the
            // field defaults stay.
            if (!(item is Core.Data.Tools.Tracker.Alrinor.AlrinorTScan i)) return;
            // A stored item with null settings or a null address gets the same defaults as a new
            // tool, so loading never leaves either field null.
            _settings = i.Settings ?? new AlrinorTScanSettings();
            _ipAddress = i.IpAddress ?? new IPAddress(new byte[] { 192, 168, 0, 1 });
        }

        /// <inheritdoc />
        public override string DefaultName => "TScan";

        /// <summary>
        /// Settings of the T-Scan; setting a new value schedules a model update
        /// </summary>
        public AlrinorTScanSettings Settings
        {
            get => _settings;
            set
            {
                // Set's result gates the update, so assigning a value that Set treats as unchanged
                // queues nothing.
                if (Set(ref _settings, value))
                    ModelManager.ScheduleUpdate(this);
            }
        }

        /// <summary>
        /// IP address of the T-Scan
        /// </summary>
        public IPAddress IpAddress
        {
            get => _ipAddress;
            // Unlike Settings, an address change queues no model update.
            set => Set(ref _ipAddress, value);
        }

        /// <inheritdoc />
        public override void Accept(IUpdateVisitor visitor)
        {
            // Passing this with its static type AlrinorTScan lets overload resolution pick the
            // most specific Visit overload available for AlrinorTScan.
            visitor.Visit(this);
        }

        /// <inheritdoc />
        public override void AssignGraphics(List<VisualItem> shapes)
        {
            base.AssignGraphics(shapes);
            // Base assignment runs first, so the update is queued only after the shapes are in
            // place.
            ModelManager.ScheduleUpdate(this);
        }

        /// <inheritdoc />
        public override MeasurementSettings CreateAppropriateMeasurementSettings()
            => new ScanningMeasurementSettings();

        /// <inheritdoc />
        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            // Only a T-Scan data item receives settings and address; any other item still goes
            // through base.Convert.
            if (item is Core.Data.Tools.Tracker.Alrinor.AlrinorTScan scan)
            {
                scan.Settings = Settings;
                scan.IpAddress = IpAddress;
            }
            base.Convert(converter, item);
        }

        /// <inheritdoc />
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Settings):
                    // Fields are written directly rather than through the setters, so Set is not
                    // called here; a newValue of another type throws InvalidCastException.
                    _settings = (AlrinorTScanSettings)newValue;
                    ModelManager.ScheduleUpdate(this);
                    break;
                case nameof(IpAddress):
                    _ipAddress = (IPAddress)newValue;
                    break;
            }
            // Base handling runs for every property name, including the two handled above.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
