using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
	//////////////////////
	//NOMINAL BEHAVIORS
	//////////////////////

	[Serializable]
	public class GuidePointBehavior : PointBehavior
	{
		public override string DescriptiveName => Strings.Guide_Point;
	}

	/// <summary>
	/// Fills an output group with copies of the input points, or with their projections onto the
	/// non-point inputs, and reuses output toys by source serial number between builds.
	/// </summary>
	[Serializable]
	public class PointGroupBehavior : ConstructionBehavior
	{
		/// <summary>
		/// Maps each source point serial number to its output toy, so a rebuild updates existing
		/// toys instead of creating new ones.
		/// </summary>
		private Dictionary<Guid, PointToy> sourceToDestDictionary; // values are toys living in the destination group

		[NonSerialized]
        private const int FileSchema = 1;

		//Files with schema ver < 1 did not include _schema so they will initially show as 0
		//2021-03-31 DO NOT MODIFY HISTORIC ENUM VALUES, see comments in GeometryBehavior.cs
		//2021-08-12 - Duplicated from GeometryBehavior - DO NOT MODIFY see comments in GeometryBehavior.cs
		private enum PointGroupConstructionMethod
		{
			// ReSharper disable UnusedMember.Local
			Unknown = 0,
			// ReSharper restore UnusedMember.Local
			CopyPoints = 1,
			ProjectPoints = 2,
		}

		//2021-03-31 - Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
		private PointGroupConstructionMethod lastConstructionMethod;

		// At 2021-03-31, this is the only non-obsolete-legacy value that is serialized by us separate from the standard settings serialization.
		// If more fields are added to this class, then converting legacy values will get much harder due to how things are initialized, several later.
		// We also may have to reconsider the schema number assigning convention, because MemoryStream to disk versions and BinaryFormatter use separate counts.
		[OptionalField(VersionAdded = 1)] //2021-03-31 - Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
		private int _schema = FileSchema;

		private PointGroupConstructionMethod desiredConstructionMethod = PointGroupConstructionMethod.ProjectPoints;

		[NonSerialized]
		private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods
			= new HashSet<ConstructionMethod>();

		public override string DescriptiveName => Strings.Point_Projector;

		public override HashSet<ConstructionMethod> SelectableConstructionMethods => AvailableConstructionMethods; //2021-03-31 - Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature

		public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
		{
			var savedSourceToDestDictionary = sourceToDestDictionary;
			// Rebuilt from scratch each run; the previous map is kept only to find toys that can
			// be reused.
			sourceToDestDictionary = null; //Reset to force search through existing inputs

			//2021-03-31 - Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
			LastConstructionMethod = ConstructionMethod.Unknown;

			//Dig inputs
			ConstructionMethod method;
			List<Toy> inputToys;
			List<PointToy> points;
			PointGroupToy theOutput;

			lock (construction)
			{
				inputToys = data.GetChildToysAndDrillContainers();
				method = PickComputationMethod(inputToys);
				// Unknown means there are no point inputs, so earlier outputs are removed and not
				// left stale.
				if (method == ConstructionMethod.Unknown)
				{
					EmptyResultsGroup();
					return false; //Empty input
				}
			}

			//Check for any invalid input, empty results if so
			if (data.AreAnyPhysicalInputsInvalid(inputToys))
			{
				EmptyResultsGroup();
				return false;
			}

			points = inputToys.GetSpecificToys<PointToy>();
			if ((points?.Count ?? 0) < 1)
			{
				EmptyResultsGroup();
				return false;
			}

			//Get destination
			theOutput = construction.GetActualPhysicalToyOrAdd() as PointGroupToy;
			if (theOutput == null)
			{
				EmptyResultsGroup();
				return false;
			}

			theOutput.Name = construction.Name + " " + Strings.Actual;

			sourceToDestDictionary = new Dictionary<Guid, PointToy>();
			Dictionary<PointToy, Guid> destToSourceDictionary = new Dictionary<PointToy, Guid>();

			//Load projection conditions (if needed)
			List<NVector> projectedPoints = null;
			if (method == ConstructionMethod.ProjectPoints)
			{
				//Projection targets will be from the non-point-group inputs
				ProjectionBundle pb = new ProjectionBundle(GetProjectionList(inputToys));

				List<NVector> allRawPointsList = points.Select(p => p.Point).ToList();

				//Do the projection if possible
				projectedPoints = pb.ProjectPoints(allRawPointsList).Select(p => p?.point).ToList();
			}

			//Now repopulate the destination group
			for (int i = 0; i < points.Count; i++)
			{
				var sourcePointToy = points[i];
				NVector sourcePoint = sourcePointToy.Point;

				NVector destPoint = null;
				switch (method)
				{
					case ConstructionMethod.CopyPoints:
						destPoint = sourcePoint.MakeCopy();
						break;
					case ConstructionMethod.ProjectPoints:
						// Projection results line up by index with the points list; a point that
						// cannot be projected gives null and has no output.
						destPoint = projectedPoints?[i];
						break;
				}

				if (destPoint != null)
				{
					//Find existing child, re-use if found
					var thisId = sourcePointToy.SerialNumber;

					PointToy destPointToy = null;
					var foundOK = savedSourceToDestDictionary?.TryGetValue(thisId, out destPointToy);
					// A nullable result compared to true treats both a missing map and a failed
					// lookup as needing a new toy.
					if (foundOK != true)
					{
						//New one
						destPointToy = new PointToy();
						theOutput.AddChildAugmentToyNameIfNeeded(new Cubby(destPointToy));
					}

					if (destPointToy != null)
					{
						destPointToy.Name = sourcePointToy.Name; //Perhaps controversial
						destPointToy.Point = destPoint;
						destPointToy.SetTargetOffsets(sourcePointToy.GetTargetOffsets());

						// Add throws on a duplicate key, so two inputs with the same serial number
						// would end the build with an exception.
						sourceToDestDictionary.Add(thisId, destPointToy);
						destToSourceDictionary.Add(destPointToy, thisId);

						spawnedChanges.Add(new SpawnedChange(destPointToy));
					}
				}
			}

			//Clean up unmatched output toys
			lock (theOutput)
			{
				var destPoints = theOutput.GetSpecificChildToysAndDrillContainers<PointToy>();
				var b = construction.GetBuilding();
				// Output toys that were not matched this run, such as those for removed or
				// unprojectable points, are deleted.
				foreach (var extraDestToy in destPoints.Where(pointToy => !destToSourceDictionary.ContainsKey(pointToy)))
				{
					b?.RemoveToy(extraDestToy);
				}
			}

			LastConstructionMethod = method;
			return true;
		}

		private void EmptyResultsGroup()
		{
			var theOutput = parentConstruction.GetActualPhysicalToy() as PointGroupToy;
			if (theOutput == null)
			{
				return;
			}

			var outputs = theOutput.GetSpecificChildToysAndDrillContainers<PointToy>();
			var b = parentConstruction.GetBuilding();
			foreach (var output in outputs)
			{
				// Removes every output point, leaving the group empty but in place.
				b?.RemoveToy(output); // Empty is empty
			}
		}

		public override MetrologyBuildingToy MakeToy()
		{
			return new PointGroupToy();
		}

		private static ConstructionMethod PickComputationMethod(List<Toy> inputToys)
		{
			if (!inputToys.GetSpecificToys<PointToy>().Any())
			{
				return ConstructionMethod.Unknown;
			}

			// Any input that is not a point or point group and is a projection target switches the
			// method to projection.
			if (GetProjectionList(inputToys).Any())
			{
				return ConstructionMethod.ProjectPoints;
			}

			return ConstructionMethod.CopyPoints;
		}

		private static IEnumerable<IProjectionTarget> GetProjectionList(List<Toy> inputToys)
		{
			// Points and point groups are excluded so that source points are never used as targets
			// to project onto.
			var inputToysWithoutPointsAndGroups = inputToys.Except(inputToys.GetSpecificToys<PointToy>()).Except(inputToys.GetSpecificToys<PointGroupToy>()).OfType<PhysicalToy>();
			return inputToysWithoutPointsAndGroups.OfType<IProjectionTarget>();
		}

		public override void PostDeserialize()
		{
			base.PostDeserialize();

			//How to do the below switch is quite dependent on the schema number, one massive headache of using OptionalField
			if (_schema < 1)
			{
				this.ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod, 
					incrementLastConstructionMethod: false);
			}

			_schema = FileSchema;
		}
	}
}
