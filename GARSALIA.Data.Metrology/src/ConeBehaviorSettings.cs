/*
 * Holds a cone construction's settings: the base construction settings plus the radial settings
 * that BuildIt pushes into point fits. It also makes sure the cloud extraction settings are of the
 * cone-specific type.
 */
using System;
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public class ConeBehaviorSettings : GeometryConstructionBehaviorSettings
	{
		public GeometryRadialSettings Radial = new GeometryRadialSettings();

		public ConeBehaviorSettings()
		{
			SetDefaults();
		}

		/// <summary>
		/// Radial is created by its field initializer before Set copies the source values into it.
		/// </summary>
		public ConeBehaviorSettings(ConeBehaviorSettings source)
		{
			Set(source);
		}

        /// <summary>
        /// Any extraction settings of another type are replaced with fresh cone defaults, and their
        /// values are discarded.
        /// </summary>
        public ConeCloudExtractionSettings TypedCloudExtractionSettings
        {
            get
            {
                if (!(CloudExtractionSettings is ConeCloudExtractionSettings))
                {
                    CloudExtractionSettings = new ConeCloudExtractionSettings();
                }
                return (ConeCloudExtractionSettings)CloudExtractionSettings;
            }
        }

		public override void Set(ConstructionBehaviorSettings source)
		{
			base.Set(source);
			var x = source as ConeBehaviorSettings;
			if (x != null)
			{
				Radial.Set(x.Radial);
			}
		}

		/// <summary>
		/// Called by the constructor and, through OnDeserializing, before stored fields are read,
		/// so members absent from older data keep these defaults.
		/// </summary>
		[OnDeserializing]
		protected void SetDefaults(StreamingContext c = new StreamingContext())
		{
			base.SetDefaults(c);
            CloudExtractionSettings = new ConeCloudExtractionSettings();
            Radial = new GeometryRadialSettings();
        }

	}
}
