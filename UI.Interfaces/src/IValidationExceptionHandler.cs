namespace UI.Interfaces;

/// <summary>
/// An interface that defines the ability to show validation exceptions.
/// </summary>
public interface IValidationExceptionHandler
{
	/// <summary>
	/// Called when validation exceptions change.
	/// </summary>
	/// <param name="count">The count.</param>
	void ValidationExceptionsChanged(int count);
}
