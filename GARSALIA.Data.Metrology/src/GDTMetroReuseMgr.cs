/*
 * Maps geometry constructions back to the GD&T feature or datum made for them, using two separate
 * dictionaries. The Get methods return null when a construction has no entry. The Register methods
 * add an entry or replace the one already stored for that construction. It works in the opposite
 * direction from MetroGDTReuseMgr, which maps GD&T objects to constructions.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.GDT;

namespace GARSALIA.Data.Metrology
{
	public class GDTMetroReuseMgr
	{
		private Dictionary<GeometryConstruction, GDTFeature> _featReuseMap = new Dictionary<GeometryConstruction, GDTFeature>();
		private Dictionary<GeometryConstruction, GDTDatum> _datReuseMap = new Dictionary<GeometryConstruction, GDTDatum>();

		public GDTMetroReuseMgr()
		{
			this._featReuseMap = new Dictionary<GeometryConstruction, GDTFeature>();
			this._datReuseMap = new Dictionary<GeometryConstruction, GDTDatum>();
		}

		public GDTFeature GetFeature(GeometryConstruction featToy)
		{
			GDTFeature retVal;
			this._featReuseMap.TryGetValue(featToy, out retVal);
			return retVal;
		}

		public void RegisterFeature(GeometryConstruction featToy, GDTFeature gdtFeat)
		{
			this._featReuseMap[featToy] = gdtFeat;
		}

		public GDTDatum GetDatum(GeometryConstruction datToy)
		{
			GDTDatum retVal;
			this._datReuseMap.TryGetValue(datToy, out retVal);
			return retVal;
		}

		public void RegisterDatum(GeometryConstruction datToy, GDTDatum gdtDat)
		{
			this._datReuseMap[datToy] = gdtDat;
		}
	}
}
