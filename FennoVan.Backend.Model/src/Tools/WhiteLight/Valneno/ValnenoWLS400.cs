/*
 * Builds the same setup as ValnenoBlaze600: three cameras parented to the tool, a Valneno sensor
 * linked back to it, and MM135 lens settings. It differs only in its default name and type
 * mapping. Items loaded from data get their cameras, sensor and settings from WhiteLightTool's
 * conversion instead. It also returns Valneno measurement settings in place of the generic white
 * light ones.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Sensors.WhiteLight.Valneno;

namespace FennoVan.Backend.Model.Tools.WhiteLight.Valneno
{
    [TypeMapping(typeof (Core.Data.Tools.WhiteLight.Valneno.ValnenoWLS400))]
    public class ValnenoWLS400 : WhiteLightTool
    {

        internal ValnenoWLS400(IModelManager modelManager)
            : base(modelManager)
        {
            Settings = new Core.Data.Tools.WhiteLight.Valneno.ValnenoSettings(Core.Data.Tools.WhiteLight.Valneno.ValnenoLenseDiameter.MM135);
            Transform = Transform.Create(0, 0, 500, 1.5707963267948966, 0, 1.5707963267948966);
            Cameras.Add(modelManager.Create<Camera>());
            Cameras.Add(modelManager.Create<Camera>());
            Cameras.Add(modelManager.Create<Camera>());
            // Parents each of the three cameras after all are added.
            foreach (Camera camera in Cameras)
            {
                camera.PhysicalParent = this;
            }

            Sensor = modelManager.Create<ValnenoSensor>();
            Sensor.Tool = this;
            // Scheduled once the camera rig and sensor are complete.
            ModelManager.ScheduleUpdate(this);
        }

        internal ValnenoWLS400(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "WLS 400";

        /// <summary>
        /// Throws InvalidCastException if Settings holds non-Valneno settings, and returns null
        /// when Settings is null.
        /// </summary>
        public Core.Data.Tools.WhiteLight.Valneno.ValnenoSettings ValnenoSettings => (Core.Data.Tools.WhiteLight.Valneno.ValnenoSettings)Settings;

        public override Core.Data.Sensors.Settings.MeasurementSettings CreateAppropriateMeasurementSettings()
        {
            // A new instance on each call.
            return new Core.Data.Sensors.WhiteLight.Valneno.ValnenoMeasurementSettings();
        }

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
