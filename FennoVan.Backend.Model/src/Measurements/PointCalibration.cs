/*
 * Model class for a calibration point that adds a Tool reference and a JointSet to PointSingle and
 * keeps both in step with the data type it maps to. The tool is held in a DependencyProperty, so
 * when converting from data the tool key is registered with the converter for later resolution,
 * while the joint set is copied across directly. Convert writes both back, and OnPropertyChanged
 * applies incoming changes. A change to either property notifies the dependency manager's
 * dependees.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Tools;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;
using LanreFen.FennoVan.Core.Interfaces;
using FennoVan.Backend.Model.Interfaces;


namespace FennoVan.Backend.Model.Measurements
{
    [ContinuouslyIncreaseName]
    [TypeMapping(typeof(FennoVan.Core.Data.Measurements.PointCalibration))]
    public class PointCalibration : PointSingle, ICalibrationPoint
    {
        private readonly DependencyProperty _tool;
        private JointSet _jointSet;

        internal PointCalibration(IModelManager modelManager) : base(modelManager)
        {
            _tool = new DependencyProperty(this, nameof(Tool), true);
        }
        internal PointCalibration(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            _tool = new DependencyProperty(this, nameof(Tool), true);
            if (item is FennoVan.Core.Data.Measurements.PointCalibration point)
            {
                // The tool is not resolved here; the converter is given the key to resolve into
                // _tool.
                converter.RegisterReference(_tool, point.Tool);
                _jointSet = point.JointSet;
            }
        }

        public override string DefaultName => "Calibration Point";

        public Tool Tool
        {
            get => _tool.Get<Tool>();
            set
            {
                // Dependees are notified only when SetAndNotify reports a change, so assigning the
                // same tool again does nothing more.
                if (_tool.SetAndNotify(value))
                {
                    DependencyManager.NotifyDependeesOnChange();
                }
            }
        }

        public bool Is6D => Info.Is6D;

        public JointSet JointSet
        {
            get => _jointSet;
            set
            {
                if (Set(ref _jointSet, value))
                {
                    DependencyManager.NotifyDependeesOnChange();
                }
            }
        }

        /// <summary>
        /// Dereferences Tool directly, so with no tool set it throws NullReferenceException,
        /// whereas Convert writes null in that case.
        /// </summary>
        public BfKey GetTool()
        {
            return Tool.Id;
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Measurements.PointCalibration calPoint)
            {
                // A missing tool is stored as a null key.
                calPoint.Tool = Tool?.Id;
                calPoint.JointSet = JointSet;
            }
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Tool):
                    // newValue is a key, which SetFromKey resolves into the tool reference.
                    _tool.SetFromKey<Tool>(newValue);
                    break;
                case nameof(JointSet):
                    // Writes the field directly, bypassing Set, then notifies dependees
                    // explicitly.
                    _jointSet = (JointSet)newValue;
                    DependencyManager.NotifyDependeesOnChange();
                    break;
                default:
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
