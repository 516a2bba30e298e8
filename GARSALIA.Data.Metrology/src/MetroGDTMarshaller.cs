/*
 * Turns GD&T definitions (datums and tolerance checks with their features) into metrology toys
 * inside a MetrologyBuilding. A MetroGDTReuseMgr makes one GD&T feature, datum or feature group
 * map to a single construction or pattern, so the same manager has to be passed through a whole
 * import for sharing to happen. AddGDTToy hands off to AddGDTDatumToy or AddGDTCheckToy; both
 * build constructions through AddFeature, and AddGDTCheckToy then calls AddDatumsToCheckToy. A
 * check's own feature constructions are passed on as non-shareable, so a datum resting on one of
 * them gets a linked duplicate instead of the shared construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
	public static class MetroGDTMarshaller
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MetroGDTMarshaller");
		/// <summary>
		/// Captures one or two capital letters in parentheses at the very end of a name: "Datum
		/// (A)" gives "A", "Datum (AB)" gives "AB", and "Datum A" does not match.
		/// </summary>
		private static readonly Regex _reDatumLabel = new Regex(@".*\(([A-Z]?[A-Z]{1})\)$");

		/// <summary>
		/// No datum bucket or non-shareable list is passed here, so a duplicate is never forced and
		/// the returned cubby is not needed.
		/// </summary>
		public static void AddGDTToy(this Toy parentToy, GDTBase gdt, MetroGDTReuseMgr reuseMgr, CADToy cadToy)
		{
			var gdtDatum = gdt as GDTDatum;
			if (null != gdtDatum)
			{
				Cubby localCubby;
				parentToy.AddGDTDatumToy(gdtDatum, reuseMgr, cadToy, out localCubby);
				return;
			}

			var gdtCheck = gdt as GDTCheck;
			if (null == gdtCheck) return; //There are no other sub-classes
			parentToy.AddGDTCheckToy(gdtCheck, reuseMgr, cadToy);
		}

		/// <summary>
		/// Returns the construction standing for the datum, or null when the datum has no features
		/// or AddFeature gives null. Only the first feature is used. The output cubby is non-null
		/// only when AddFeature had to create a duplicate.
		/// </summary>
		public static GeometryConstruction AddGDTDatumToy(this Toy parentToy, GDTDatum gdtDatum, MetroGDTReuseMgr reuseMgr, CADToy cadToy, out Cubby cubbyUsedForForcedDuplicate, Node datumBucket = null, List<GeometryConstruction> nonShareableFeats = null)
		{
			cubbyUsedForForcedDuplicate = null;

			var reusable = reuseMgr.GetDatumToy(gdtDatum);
			// A null nonShareableFeats makes the null-conditional yield null, which is not true,
			// so every registered toy counts as shareable.
			if (null != reusable && nonShareableFeats?.Contains(reusable) != true) return reusable; //<-- Fast exit

			if (!gdtDatum.Features.HasElements()) return null;

			var datToyName = gdtDatum.Name;
			// The name starts as the datum's name. It becomes the descriptive name of the physical
			// toy rebuilt from the nominal's geometry, or the Surface string when there is no
			// geometry.
			var physicalToy = MetrologyBuilding.MakePhysicalToyFromGeometryBase(gdtDatum.Features.First().Nominal);
			var nominalGeot = physicalToy.GetGeometry();
			if(null != nominalGeot)
			{
				physicalToy = MetrologyBuilding.MakePhysicalToyFromGeometryBase(nominalGeot);
				if (null != physicalToy)
				{
					datToyName = physicalToy.DescriptiveName;
				}
			}
			else
			{
				datToyName = Strings.Surface;
			}

			var featToy = AddFeature(gdtDatum.Features.First(), parentToy, datToyName, reuseMgr, cadToy, out cubbyUsedForForcedDuplicate, datumBucket, nonShareableFeats);
			if (null == featToy) return null;

			// Registration happens after AddFeature, so when a duplicate was forced, later lookups
			// of this datum return that duplicate.
			reuseMgr.RegisterDatumToy(gdtDatum, featToy);

			// A label found at the end of the name is copied into the construction's behavior
			// settings; settings of any other type are left as they are.
			var m = _reDatumLabel.Match(gdtDatum.Name);
			if (m.Success && m.Groups.Count == 2)
			{
				var detectedLabel = m.Groups[1].Value;
				if (detectedLabel.Length > 0)
				{
					var setts = featToy.TypedBehavior.Settings as GeometryConstructionBehaviorSettings;
					if (null != setts)
					{
						setts.DatumLabel = detectedLabel;
					}
				}
			}

			return featToy;
		}

		/// <summary>
		/// Builds the check toy for the runtime check type and hangs it under its feature or
		/// pattern. It then attaches the datums.
		/// </summary>
		public static void AddGDTCheckToy(this Toy parentToy, GDTCheck gdtCheck, MetroGDTReuseMgr reuseMgr, CADToy cadToy)
		{
			GDTCheckToy toy = default(GDTCheckToy);

			// Each case copies only the fields its toy type carries. The composite cases also copy
			// the lower tier and the primary, secondary and tertiary datum lists.
			switch (gdtCheck)
			{
				case GDTCheckFlatness f: toy = new GDTCheckFlatnessToy() { Tolerance = f.Tolerance }; break;
				case GDTCheckCircularity c: toy = new GDTCheckCircularityToy() { Tolerance = c.Tolerance }; break;
				case GDTCheckCylindricity c: toy = new GDTCheckCylindricityToy() { Tolerance = c.Tolerance }; break;
				case GDTCheckStraightness s: toy = new GDTCheckStraightnessToy() { ZoneType = s.ZoneType, Tolerance = s.Tolerance, Mod = s.Mod }; break;
				case GDTCheckLineProfile l: toy = new GDTCheckLineProfileToy() { Tolerance = l.Tolerance }; break;
				case GDTCheckSurfaceProfile s: toy = new GDTCheckSurfaceProfileToy() { Tolerance = s.Tolerance }; break;
				case GDTCheckPerpendicularity o: toy = new GDTCheckPerpendicularityToy() { Tolerance = o.Tolerance, Mod = o.Mod, ZoneType = o.ZoneType }; break;
				case GDTCheckParallelism o: toy = new GDTCheckParallelismToy() { Tolerance = o.Tolerance, Mod = o.Mod, ZoneType = o.ZoneType }; break;
				case GDTCheckAngularity o: toy = new GDTCheckAngularityToy() { Tolerance = o.Tolerance, Mod = o.Mod, ZoneType = o.ZoneType }; break;
				case GDTCheckTruePosition o: toy = new GDTCheckTruePositionToy() { Tolerance = o.Tolerance, Mod = o.Mod, ZoneType = o.ZoneType }; break;
				case GDTCheckCircularRunout o: toy = new GDTCheckCircularRunoutToy() { Tolerance = o.Tolerance }; break;
				case GDTCheckTotalRunout o: toy = new GDTCheckTotalRunoutToy() { Tolerance = o.Tolerance }; break;
				case GDTCheckConcentricity o: toy = new GDTCheckConcentricityToy() { Tolerance = o.Tolerance, Mod = o.Mod }; break;
				
				case GDTCheckDiameter o: toy = new GDTCheckDiameterToy() { Tolerance = o.Tolerance.MakeCopy() }; break;
				case GDTCheckRadius o: toy = new GDTCheckRadiusToy() { Tolerance = o.Tolerance.MakeCopy() }; break;
				case GDTCheckWidth o: toy = new GDTCheckWidthToy() { Tolerance = o.Tolerance.MakeCopy() }; break;

				case GDTCheckCompositeTruePosition o: toy = new GDTCheckCompositeTruePositionToy() { Tolerance = o.Tolerance, ZoneType = o.ZoneType, 
																									 Mod = o.Mod, ToleranceLowerTier = o.ToleranceLowerTier, 
																									 ModLowerTier = o.ModLowerTier, PrimaryDatums = o.PrimaryDatums, 
																									 SecondaryDatums = o.SecondaryDatums, TertiaryDatums = o.TertiaryDatums }; break;
				case GDTCheckCompositeSurfaceProfile o: toy = new GDTCheckCompositeSurfaceProfileToy() { Tolerance = o.Tolerance, ToleranceLowerTier = o.ToleranceLowerTier,
																										 PrimaryDatums = o.PrimaryDatums, SecondaryDatums = o.SecondaryDatums,
																										 TertiaryDatums = o.TertiaryDatums }; break;
				case GDTCheckCompositeLineProfile o: toy = new GDTCheckCompositeLineProfileToy() { Tolerance = o.Tolerance, ToleranceLowerTier = o.ToleranceLowerTier,
																								   PrimaryDatums = o.PrimaryDatums, SecondaryDatums = o.SecondaryDatums,
																								   TertiaryDatums = o.TertiaryDatums }; break;
			}

			// A check type with no case leaves toy null and nothing is added.
			if (toy == null) return;

			toy.Name = gdtCheck.Name;

			// A check without features returns here named but never added to the building, and it
			// gets no datums.
			if (!gdtCheck.Features.HasElements()) return;

			var featToyList = new List<GeometryConstruction>();
			var building = (MetrologyBuilding)parentToy.GetBuilding();
			// Features are added with no datum bucket or non-shareable list, so an already
			// registered feature is reused as it is.
			foreach (var feat in gdtCheck.Features)
			{
				// The name passed on is the nominal geometry's type name, or the Surface string
				// when there is none; AddFeature then appends 1.
				var featName = MetrologyBuilding.MakePhysicalToyFromGeometryBase(feat.Nominal).GetGeometry()?.GetType().Name ?? Strings.Surface;
				var featToy = AddFeature(feat, parentToy, featName, reuseMgr, cadToy, out _);
				featToyList.Add(featToy);
				// With exactly one feature, the check goes straight into that feature's GDT
				// bucket.
				if (gdtCheck.Features.Count == 1)
				{
					building.AddToy(featToy.GetGDTBucketOrAdd(), toy.Name, toy);
				}
			}

			// For several features, the pattern is looked up from the check's features, so another
			// check on the same features can land in the same pattern. Only a newly created
			// pattern gets cubbies linking to the feature constructions.
			if (gdtCheck.Features.Count > 1)
			{
				var patToy = reuseMgr.GetPatternToy(gdtCheck.Features);
				if (null == patToy)
				{
					patToy = building.AddPatternToy(parentToy, $"{Strings.Pattern_of_Features}1").Item2;
					reuseMgr.RegisterPatternToy(gdtCheck.Features, patToy);
					var bucket = patToy.GetFeaturesBucketOrAdd();
					foreach (var ft in featToyList)
					{
						bucket.AddChild(new Cubby(ft));
					}
				}

				building.AddToy(patToy.GetGDTBucketOrAdd(), toy.Name, toy);
			}

			// The check's own constructions go in as non-shareable, so a datum on a checked
			// feature becomes a duplicate rather than the same construction.
			toy.AddDatumsToCheckToy(parentToy, gdtCheck, reuseMgr, cadToy, featToyList);
		}

		/// <summary>
		/// Puts each datum reference into the check toy's primary, secondary or tertiary bucket,
		/// reusing or duplicating constructions through AddGDTDatumToy.
		/// </summary>
		public static void AddDatumsToCheckToy(this GDTCheckToy checkToy, Toy parentToy, GDTCheck gdtCheck, MetroGDTReuseMgr reuseMgr, CADToy cadToy, List<GeometryConstruction> nonShareableFeats)
		{
			if (!gdtCheck.Datums.HasElements()) return;

			var building = (MetrologyBuilding)parentToy.GetBuilding();
			foreach (var datUse in gdtCheck.Datums)
			{
				// A use with no datum is skipped, while the failures below end the whole loop.
				if (null == datUse.Datum) continue;

				Node datumBucket = null;
				switch (datUse.DatumOrder)
				{
					case GDTDatumOrder.Primary:
						datumBucket = checkToy.GetDatumBucketPrimaryOrAdd();
						break;
					case GDTDatumOrder.Secondary:
						datumBucket = checkToy.GetDatumBucketSecondaryOrAdd();
						break;
					case GDTDatumOrder.Tertiary:
						datumBucket = checkToy.GetDatumBucketTertiaryOrAdd();
						break;

				}
				// Any order other than the three leaves the bucket null and returns, so the
				// remaining datum uses are not processed; a null datum toy below does the same.
				if (null == datumBucket) return; //No where to put it

				var datToy = parentToy.AddGDTDatumToy(datUse.Datum, reuseMgr, cadToy, out var cubbyUsedForForcedDuplicate, datumBucket, nonShareableFeats);
				if (null == datToy) return;

				// A forced duplicate was already created inside datumBucket, and its holding cubby
				// is reused. Otherwise the shared construction is linked into the bucket by a new
				// cubby.
				if (null == cubbyUsedForForcedDuplicate)
				{
					cubbyUsedForForcedDuplicate = building.AddCubby(datumBucket, datToy);
				}
				
				// The material modifier hangs off the cubby, so it belongs to this datum use and
				// not to the shared construction.
				if (datUse.Mod != GDTMatMod.None)
				{
					cubbyUsedForForcedDuplicate.SetSpecificSingleChild(new GDTMatModToy() { Mod = datUse.Mod });
				}
			}
		}

		/// <summary>
		/// Returns the registered construction for the feature when it is shareable; otherwise it
		/// builds a new one. When the registered one is in nonShareableFeats, the new one is a
		/// duplicate that draws on the original's inputs and nominal. For example, "Plane" becomes
		/// "Plane1", and a duplicate is named "Plane1" followed by the Duplicate string.
		/// </summary>
		public static GeometryConstruction AddFeature(this GDTFeature gdtFeat, Toy parentToy, string name, MetroGDTReuseMgr reuseMgr, CADToy cadToy, out Cubby cubbyUsedForForcedDuplicate, Node datumBucket = null, List<GeometryConstruction> nonShareableFeats = null)
		{
			cubbyUsedForForcedDuplicate = null;
			GeometryConstruction fromToy = null;

			bool forceDuplicate = false; //Adding the same feature a second time, we need to duplicate and attach the links to the first feature
			name += "1"; //add a 1 to the feature name to indicate it's the first feature

			var featToyPre = reuseMgr.GetFeatureToy(gdtFeat);
			if (null != featToyPre)
			{
				if (nonShareableFeats?.Contains(featToyPre) != true)
				{
					return featToyPre;
				}
				forceDuplicate = true;
				fromToy = featToyPre;
			}

			// When the nominal has geometry, the physical toy is rebuilt from that geometry and
			// flagged as extracted from CAD.
			var physicalToy = MetrologyBuilding.MakePhysicalToyFromGeometryBase(gdtFeat.Nominal);
			var nominalGeot = physicalToy.GetGeometry();
			if(null != nominalGeot)
			{
				physicalToy = MetrologyBuilding.MakePhysicalToyFromGeometryBase(nominalGeot);
				physicalToy.WasExtractedFromCad = true;
			}
			
			var cbh = MetrologyBuilding.MakeDefaultConstructionBehaviorFromPhysicalToy(physicalToy);

			// A duplicate goes directly into the datum bucket when one is given; everything else
			// is added under parentToy.
			var featToy = (parentToy.GetBuilding() as MetrologyBuilding).AddConstruction(forceDuplicate && datumBucket != null ? datumBucket : parentToy, name, cbh).GetToy() as GeometryConstruction;

			if (forceDuplicate)
			{
				featToy.Name = $"{featToy.Name} {Strings.Duplicate}";
				// The first cubby holding the duplicate is handed back so the caller can attach
				// modifiers to it.
				cubbyUsedForForcedDuplicate = featToy.GetCubbiesWhoHoldMe()?.FirstOrDefault();
				// The duplicate's input bucket links to the original's input bucket, and it takes
				// the original's nominal or computed nominal.
				featToy.GetInputBucketOrAdd()?.AddChild(new Cubby(fromToy.GetInputBucketOrAdd()));
				featToy.SetNominal(fromToy.GetNominalOrComputedNominal());
			}
			else
			{
				physicalToy.Name = $"{featToy.Name} {Strings.Nominal}";
				featToy.SetNominal(physicalToy);
				// Only non-duplicates are registered, so lookups of this feature keep returning
				// the original.
				reuseMgr.RegisterFeatureToy(gdtFeat, featToy);
			}

			//if we scanned this, use the cad to get a starting point
			if (physicalToy is CADFeatureToy toyCadFeat && cadToy != null)
			{
				// A CAD feature nominal is given the CAD toy only when one was passed.
				toyCadFeat.SetCADToy(cadToy);
			}

			return featToy;
		}
	}
}
