namespace UI.Interfaces
{
/// <summary>
/// An interface of consumers of views to know when the views are going away.
/// </summary>
public interface IDetach
{
	/// <summary>
	/// Called when the view is going away, so the consumer can drop its hooks.
	/// </summary>
	void Detach();
}
}
