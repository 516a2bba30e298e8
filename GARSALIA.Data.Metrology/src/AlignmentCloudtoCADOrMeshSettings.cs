/*
 * Stores the cloud-to-CAD options: outlier rejection, repeat count, colored cloud, point cap and
 * helper-only mode. Defaults are applied on construction and before deserialization, and Set
 * copies every field after the base ones.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Data.Framework;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public class AlignmentCloudtoCADOrMeshSettings : AlignmentSettingsBase
	{
		public bool RejectOutliers;
		public double RejectOutliersTolerance;

		public int RepeatAlignmentCount;

		public bool MakeColoredCloud;

		public int MaxPointCount;

		public bool OnlyPerformHelperPointsAlignment;

		public AlignmentCloudtoCADOrMeshSettings()
		{
			SetDefaults();
		}

		/// <summary>
		/// Sets no defaults here; every field is taken from source through Set.
		/// </summary>
		public AlignmentCloudtoCADOrMeshSettings( AlignmentCloudtoCADOrMeshSettings source )
		{
			Set( source );
		}

		public void Set( AlignmentCloudtoCADOrMeshSettings source )
		{
			base.Set( source );

			RejectOutliersTolerance = source.RejectOutliersTolerance;

			RejectOutliers = source.RejectOutliers;

			RepeatAlignmentCount = source.RepeatAlignmentCount;

			MakeColoredCloud = source.MakeColoredCloud;

			MaxPointCount = source.MaxPointCount;
			OnlyPerformHelperPointsAlignment = source.OnlyPerformHelperPointsAlignment;

		}

		[OnDeserializing]
		protected void SetDefaults( StreamingContext c = new StreamingContext() )
		{
			base.SetDefaults( c );

			// Defaults: reject tolerance 0.15 with rejection on, two alignment repeats, no colored
			// cloud and a cap of 500000 cloud points.
			RejectOutliersTolerance = 0.15;
			RejectOutliers = true;

			RepeatAlignmentCount = 2;
			MakeColoredCloud = false;
			MaxPointCount = 500000;
			OnlyPerformHelperPointsAlignment = false;
		}
	}
}
