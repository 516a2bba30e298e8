/*
 * Sets up a white light tool with two cameras, an Aicon sensor and settings for the MM750 working
 * distance. Only the default constructor builds this setup; the data constructor leaves cameras,
 * sensor and settings to WhiteLightTool's conversion. Accept routes visitors to the PrimeScan
 * overload.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.Attributes;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Sensors.WhiteLight.Aicon;

namespace FennoVan.Backend.Model.Tools.WhiteLight.Aicon
{
    [TypeMapping(typeof (Core.Data.Tools.WhiteLight.Aicon.AiconPrimeScan))]
    public class AiconPrimeScan : WhiteLightTool
    {

        internal AiconPrimeScan(IModelManager modelManager)
            : base(modelManager)
        {
            Settings = new Core.Data.Tools.WhiteLight.Aicon.AiconSettings(Core.Data.Tools.WhiteLight.Aicon.AiconWorkingDistance.MM750);
            Transform = Transform.Create(620, 0, 90.5, 1.5707963267948966, 0, 1.5707963267948966);
            Cameras.Add(modelManager.Create<Camera>());
            Cameras.Add(modelManager.Create<Camera>());
            // Parents every camera after both are added, so each one reports this tool as its
            // physical parent.
            foreach (Camera camera in Cameras)
            {
                camera.PhysicalParent = this;
            }
            Sensor = modelManager.Create<AiconSensor>();
            // Links the sensor back to this tool, so each side can reach the other.
            Sensor.Tool = this;
            // Scheduled after settings, cameras and sensor are all in place.
            ModelManager.ScheduleUpdate(this);
        }

        internal AiconPrimeScan(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }

        public override string DefaultName => "Prime Scan";

        /// <summary>
        /// Throws InvalidCastException if Settings holds another settings type, and returns null
        /// when Settings is null.
        /// </summary>
        public Core.Data.Tools.WhiteLight.Aicon.AiconSettings AiconSettings => (Core.Data.Tools.WhiteLight.Aicon.AiconSettings)Settings;

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
