/*
 * Base model for tools. It holds attachment state, a controller id, a pick-on-surface offset, six
 * per-axis calibration flags and a reference to calibration parameters. State comes from either
 * the default constructor or a data item in the converting constructor, and Convert writes it back
 * into the matching data item. Setters report each change under the property's name.
 * OnPropertyChanged matches those names and writes the backing fields directly, so a change
 * arriving from outside does not go back through the setters.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Calibrations.Parameters;

namespace FennoVan.Backend.Model.Tools
{
    [TypeMapping(typeof (Core.Data.Tools.Tool))]
    public class Tool : PhysicalItem
    {
        /// <summary>
        /// Calibration parameters live in a dependency property rather than a field, so they can be
        /// set by reference during conversion or by key in OnPropertyChanged.
        /// </summary>
        private readonly DependencyProperty _calibrationParameters;
        private bool                        _isAttachedToRobot;
        private int                         _controllerId;

        private bool    _calibrateRy;
        private bool    _calibrateRz;
        private bool    _calibrateRx;
        private bool    _calibrateZ;
        private bool    _calibrateY;
        private bool    _calibrateX;
        /// <summary>
        /// Default for tools built by the default constructor; the data constructor overwrites it.
        /// </summary>
        private double _pickOnSurfaceOffset = 100;

        internal Tool(IModelManager modelManager)
            : base(modelManager)
        {
            // Each constructor creates the dependency property itself, before anything can read
            // CalibrationParameters.
            _calibrationParameters = new DependencyProperty(this, "CalibrationParameters", false);
            // New tools start without a collider.
            ColliderType           = LanreFen.FennoVan.Core.Data.Collision.ColliderType.NoCollider;
        }

        internal Tool(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _calibrationParameters = new DependencyProperty(this, "CalibrationParameters", false);
            Core.Data.Tools.Tool tool = item as Core.Data.Tools.Tool;
            // If the item is not tool data, the fields keep their defaults and no parameter
            // reference is registered.
            if (tool == null)
            {
                return;
            }
            _isAttachedToRobot   = tool.IsAttachedToRobot;
            _pickOnSurfaceOffset = tool.PickOnSurfaceOffset;
            _controllerId        = tool.ControllerId;

            _calibrateX          = tool.CalibrateX;
            _calibrateY          = tool.CalibrateY;
            _calibrateZ          = tool.CalibrateZ;
            _calibrateRx         = tool.CalibrateRx;
            _calibrateRy         = tool.CalibrateRy;
            _calibrateRz         = tool.CalibrateRz;
            // The parameters are not assigned here; the data-side reference is registered with the
            // converter against the dependency property.
            converter.RegisterReference(_calibrationParameters, tool.CalibrationParameters);
        }

        public override string DefaultName => "Tool";

        public virtual Transform AttachOffset
        {
            // Plain tools attach with no offset; subclasses may override this.
            get { return Transform.Identity; }
        }

        public override Core.Data.GraphicLayer Layer => Core.Data.GraphicLayer.Tool;

        public ToolCalibrationParameters CalibrationParameters
        {
            get { return _calibrationParameters.Get<ToolCalibrationParameters>(); }
            // Uses the dependency property's SetAndNotify instead of Set, since the value is held
            // there and not in a field.
            set { _calibrationParameters.SetAndNotify(value); }
        }

        /// <summary>
        /// True only when all six axis flags are set. For example, X, Y, Z, Rx and Ry true with Rz
        /// false gives false.
        /// </summary>
        public bool Calibrate => CalibrateRx && CalibrateRy && CalibrateRz && CalibrateX && CalibrateY && CalibrateZ;

        public bool CalibrateX
        {
            get { return _calibrateX; }
            set { Set(ref _calibrateX, value, nameof(CalibrateX)); }
        }

        public bool CalibrateY
        {
            get { return _calibrateY; }
            set { Set(ref _calibrateY, value, nameof(CalibrateY)); }
        }

        public bool CalibrateZ
        {
            get { return _calibrateZ; }
            set { Set(ref _calibrateZ, value, nameof(CalibrateZ)); }
        }

        public bool CalibrateRx
        {
            get { return _calibrateRx; }
            set { Set(ref _calibrateRx, value, nameof(CalibrateRx)); }
        }

        public bool CalibrateRy
        {
            get { return _calibrateRy; }
            set { Set(ref _calibrateRy, value, nameof(CalibrateRy)); }
        }

        public bool CalibrateRz
        {
            get { return _calibrateRz; }
            set { Set(ref _calibrateRz, value, nameof(CalibrateRz)); }
        }

        public bool IsAttachedToRobot
        {
            get { return _isAttachedToRobot; }
            // Only code in this assembly may change attachment; for everyone else it is read-only.
            internal set { Set(ref _isAttachedToRobot, value, nameof(IsAttachedToRobot)); }
        }

        public double PickOnSurfaceOffset
        {
            get { return _pickOnSurfaceOffset; }
            set { Set(ref _pickOnSurfaceOffset, value, nameof(PickOnSurfaceOffset)); }
        }

        public int ControllerId
        {
            get { return _controllerId; }
            set { Set(ref _controllerId, value, nameof(ControllerId)); }
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            // Copies state only when the item is tool data. The base call still runs for any item.
            // Parameters are stored by Id, so null parameters give a null reference.
            Core.Data.Tools.Tool tool = item as Core.Data.Tools.Tool;
            if (tool != null)
            {
                tool.IsAttachedToRobot = IsAttachedToRobot;
                tool.PickOnSurfaceOffset = PickOnSurfaceOffset;
                tool.ControllerId        = ControllerId;
                tool.CalibrateRx         = CalibrateRx;
                tool.CalibrateRy         = CalibrateRy;
                tool.CalibrateRz         = CalibrateRz;
                tool.CalibrateX          = CalibrateX;
                tool.CalibrateY          = CalibrateY;
                tool.CalibrateZ          = CalibrateZ;
                tool.CalibrationParameters = CalibrationParameters?.Id;
            }
            base.Convert(converter, item);
        }

        public override void OnTransformChanged(Transform transform)
        {
            // Writes the backing field directly, raising no change notification.
            _transform = transform;
        }

        /// <summary>
        /// Applies a change reported by name to the backing fields without calling the setters. The
        /// base is called for every name, including names not matched here. Each cast throws
        /// InvalidCastException if newValue does not have the property's type.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(CalibrateX):
                    _calibrateX = (bool) newValue;
                    break;
                case nameof(CalibrateY):
                    _calibrateY = (bool) newValue;
                    break;
                case nameof(CalibrateZ):
                    _calibrateZ = (bool) newValue;
                    break;
                case nameof(CalibrateRx):
                    _calibrateRx = (bool) newValue;
                    break;
                case nameof(CalibrateRy):
                    _calibrateRy = (bool) newValue;
                    break;
                case nameof(CalibrateRz):
                    _calibrateRz = (bool) newValue;
                    break;
                case nameof(CalibrationParameters):
                    // The value arrives as a key; a null key clears the parameters and an unknown
                    // key leaves them unchanged.
                    _calibrationParameters.SetFromKey<ToolCalibrationParameters>(newValue);
                    break;
                case nameof(IsAttachedToRobot):
                    _isAttachedToRobot = (bool) newValue;
                    break;
                case nameof(PickOnSurfaceOffset):
                    _pickOnSurfaceOffset = (double) newValue;
                    break;

                case nameof(ControllerId):
                    _controllerId = (Int32) newValue;
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
