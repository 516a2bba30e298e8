/*
 * Configures a three-camera white light tool with a Valneno sensor and Valneno measurement
 * settings. The default constructor builds the setup, parents each camera to the tool and links
 * the sensor back before scheduling an update. The data constructor relies on WhiteLightTool to
 * restore those parts. CreateAppropriateMeasurementSettings returns Valneno-specific settings
 * instead of the generic white light ones.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Sensors.WhiteLight.Valneno;

namespace FennoVan.Backend.Model.Tools.WhiteLight.Valneno
{
    /// <summary>
    /// Blaze 600 scanner with three cameras, a Valneno sensor and a 135 mm lens setting by
    /// default.
    /// </summary>
    [TypeMapping(typeof (Core.Data.Tools.WhiteLight.Valneno.ValnenoBlaze600))]
    public class ValnenoBlaze600 : WhiteLightTool
    {
        internal ValnenoBlaze600(IModelManager modelManager)
            : base(modelManager)
        {
            Settings = new Core.Data.Tools.WhiteLight.Valneno.ValnenoSettings(Core.Data.Tools.WhiteLight.Valneno.ValnenoLenseDiameter.MM135);
            Transform = Transform.Create(0,0,500, 1.5707963267948966, 0, 1.5707963267948966);
            Cameras.Add(modelManager.Create<Camera>());
            Cameras.Add(modelManager.Create<Camera>());
            Cameras.Add(modelManager.Create<Camera>());
            // Runs after all three cameras are added, so every camera gets this tool as its
            // parent.
            foreach (Camera camera in Cameras)
            {
                camera.PhysicalParent = this;
            }

            Sensor = modelManager.Create<ValnenoSensor>();
            Sensor.Tool = this;
            // Scheduled last, once settings, cameras and sensor exist.
            ModelManager.ScheduleUpdate(this);
        }

        internal ValnenoBlaze600(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "Blaze 600";

        /// <summary>
        /// Throws InvalidCastException if Settings holds non-Valneno settings, and returns null
        /// when Settings is null.
        /// </summary>
        public Core.Data.Tools.WhiteLight.Valneno.ValnenoSettings ValnenoSettings => (Core.Data.Tools.WhiteLight.Valneno.ValnenoSettings)Settings;

        public override Core.Data.Sensors.Settings.MeasurementSettings CreateAppropriateMeasurementSettings()
        {
            // Returns a new instance on each call, so callers never share one settings object.
            return new Core.Data.Sensors.WhiteLight.Valneno.ValnenoMeasurementSettings();
        }

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
