namespace UI.Data.Data
{
/// <summary>
/// defines what level of colorization should be applied to a text.
/// </summary>
public enum ColorizationMode
{
	/// <summary>
	/// Explicit values. Keep them stable if they are stored or compared numerically.
	/// </summary>
	Uncolored  = 0,
	Subdued    = 1,
	Colored    = 2
}
}
