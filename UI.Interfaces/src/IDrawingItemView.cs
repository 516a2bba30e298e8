namespace UI.Interfaces
{
	/// <summary>
	/// Interface required for views that present drawing items.
	/// </summary>
	public interface IDrawingItemView
	{
		/// <summary>
		/// Gets or sets the data context.
		/// </summary>
		object DataContext { get; set; }

		/// <summary>
		/// Sets the content.
		/// </summary>
		/// <param name="child">The child.</param>
		void SetContent(object child);
	}
}
