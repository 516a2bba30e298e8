namespace BrivoRio
{
	/// <summary>Tracker generation reported by getTrackerType (same numbering as the API tracker SDK's own list).</summary>
	public enum TRACKER_TYPE
	{
		TRACKER_OT_TWO = 60
	}

	/// <summary>Marker for the bit-field views of the native flag words (read through BitFieldInfo attributes).</summary>
	public interface IBitField
	{
	}

	/// <summary>SDK constants imported by apiStructDefined (none is referenced yet).</summary>
	public static class Constants
	{
	}
}
