/*
 * Placeholder geometry behavior whose build always fails and whose toy is an UnknownToy; it keeps
 * generic geometry settings and recreates them after deserialization when they are absent.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public class UnknownBehavior : GeometryBehavior, ISingleInputPlanable
	{
		public override string DescriptiveName => Strings.Unknown;

		public UnknownBehavior()  
		{
			Settings = new GeometryConstructionBehaviorSettings();
		}

		public GeometryConstructionBehaviorSettings TypedSettings => Settings as GeometryConstructionBehaviorSettings;

		public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
		{
			// Always reports failure, without setting a reason on the construction.
			return false;
		}

		public override MetrologyBuildingToy MakeToy()
		{
			return new UnknownToy();
		}

		public override void PostDeserialize()
		{
			base.PostDeserialize();
			// TypedSettings is null when Settings is missing or of another type, so a fresh
			// default object is installed.
			if (TypedSettings == null)
			{
				Settings = new GeometryConstructionBehaviorSettings();
			}
		}
	}
}
