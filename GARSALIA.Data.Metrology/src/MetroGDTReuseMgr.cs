/*
 * Remembers which construction was made for each GD&T feature and each datum, and which pattern
 * toy was made for each group of features, so later calls can reuse them. Lookups return null when
 * nothing is registered, and registering under an equal key replaces the earlier entry. Pattern
 * keys are built as a new GarsaliaDeepObSet from the given features on both lookup and
 * registration. A match therefore depends on that type's equality, not on the caller's collection
 * instance.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.GDT;

namespace GARSALIA.Data.Metrology
{
	public class MetroGDTReuseMgr
	{
		private Dictionary<GDTFeature, GeometryConstruction> _featReuseMap = new Dictionary<GDTFeature, GeometryConstruction>();
		private Dictionary<GDTDatum, GeometryConstruction> _datReuseMap = new Dictionary<GDTDatum, GeometryConstruction>();
		private Dictionary<GarsaliaDeepObSet<GDTFeature>, PatternToy> _patternReuseMap = new Dictionary<GarsaliaDeepObSet<GDTFeature>, PatternToy>();

		public MetroGDTReuseMgr()
		{
			this._featReuseMap = new Dictionary<GDTFeature, GeometryConstruction>();
			this._datReuseMap = new Dictionary<GDTDatum, GeometryConstruction>();
			this._patternReuseMap = new Dictionary<GarsaliaDeepObSet<GDTFeature>, PatternToy>();
		}
		
		public GeometryConstruction GetFeatureToy(GDTFeature gdtFeat)
		{
			GeometryConstruction retVal;
			this._featReuseMap.TryGetValue(gdtFeat, out retVal);
			return retVal;
		}

		public void RegisterFeatureToy(GDTFeature gdtFeat, GeometryConstruction featToy)
		{
			this._featReuseMap[gdtFeat] = featToy;
		}

		public GeometryConstruction GetDatumToy(GDTDatum gdtDat)
		{
			GeometryConstruction retVal;
			this._datReuseMap.TryGetValue(gdtDat, out retVal);
			return retVal;
		}

		public void RegisterDatumToy(GDTDatum gdtDat, GeometryConstruction datToy)
		{
			this._datReuseMap[gdtDat] = datToy;
		}

		public PatternToy GetPatternToy(IEnumerable<GDTFeature> gdtFeats)
		{
			PatternToy retVal;
			var set = new GarsaliaDeepObSet<GDTFeature>(gdtFeats);
			this._patternReuseMap.TryGetValue(set, out retVal);
			return retVal;
		}

		public void RegisterPatternToy(IEnumerable<GDTFeature> gdtFeats, PatternToy patToy)
		{
			var set = new GarsaliaDeepObSet<GDTFeature>(gdtFeats);
			this._patternReuseMap[set] = patToy;
		}
	}
}
