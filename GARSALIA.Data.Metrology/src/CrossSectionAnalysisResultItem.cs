/*
 * Pairs a section plane, fixed at construction, with its replaceable cut toy and reports the cut's
 * validity, result count and max error, using 0 when there are no results.
 */
using System;

namespace GARSALIA.Data.Metrology {
	
	[Serializable]
	public class CrossSectionAnalysisResultItem {
		public readonly PlaneToy SectionPlane;
		public CrossSectionCutToy SectionCut;

		public CrossSectionAnalysisResultItem(PlaneToy plane, CrossSectionCutToy cutToy) {
			SectionPlane = plane;
			SectionCut = cutToy;
		}

		public string Name => SectionPlane.Name;

		public bool Valid => SectionCut.Valid;
		public int PointCount => SectionCut.Results?.Count ?? 0;
		public double MaxError => SectionCut.Results?.Max ?? 0;

		public override string ToString() {
			return $"Cross Result: {Name}, valid = {Valid}, pts = {PointCount}, max error = {MaxError}";
		}
	}
}
