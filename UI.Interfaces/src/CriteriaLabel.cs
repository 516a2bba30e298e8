namespace UI.Interfaces
{
/// <summary>
/// The label to display for the criteria detail for nominal, actual, delta, or tolerance.
/// </summary>
public enum CriteriaLabel
{
	/// <summary>
	/// Selects which of the five criteria readouts a label is for.
	/// </summary>
	Nominal,
	Actual,
	Delta,
	LowTol,
	HighTol,
	AmountOut
}
}
