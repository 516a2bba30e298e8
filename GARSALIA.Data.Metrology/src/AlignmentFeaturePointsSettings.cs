/*
 * Adds no options of its own: constructors, Set and SetDefaults defer to AlignmentSettingsBase, so
 * options such as VaryScale, which feature-point alignment reads, come from the base.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Data.Framework;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{

	[Serializable]
	public class AlignmentFeaturePointsSettings : AlignmentSettingsBase
	{
		public AlignmentFeaturePointsSettings()
		{
			SetDefaults();
		}

		public AlignmentFeaturePointsSettings( AlignmentFeaturePointsSettings source )
		{
			Set( source );
		}

		public void Set( AlignmentFeaturePointsSettings source )
		{
			base.Set( source );
		}

		[OnDeserializing]
		protected void SetDefaults( StreamingContext c = new StreamingContext() )
		{
			base.SetDefaults( c );
		}
	}
}
