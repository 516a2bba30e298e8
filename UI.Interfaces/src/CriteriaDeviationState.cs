namespace UI.Interfaces;

/// <summary>
/// Defines states of a criteria deviation with the specified colors.
/// </summary>
public enum CriteriaDeviationState
{
	/// <summary>
	/// NoValue is 0, so a default-initialized state reads as having no value.
	/// </summary>
	NoValue = 0,
	NoTolerance = 1,
	InTolerance = 2,
	OutOfTolerance = 3,
	InToleranceWarning
}
