/*
 * Carries one object-fit point: its position and offset, its transformed position and error, a
 * weight defaulting to 1, and optional nominal and probe-compensation data.
 */
#nullable enable
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Fitting
{
	public class ObjFitPoint
	{
		public string name;
		public NVector point;
		public double offset;
		public object? sourceEntity;
		public double error = 0.0;
		public NVector pointTransformed = new NVector();
		public PointAndNormal? nominalPtAndNormal = null;
		public double weight = 1.0;
		public ProbeOffsetCompensationInput? probeOffsetInput = null;
		public ProbeOffsetCompensationResult? probeOffsetResult = null;
	}
}
