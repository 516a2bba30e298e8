namespace UI.Interfaces.Managers
{
	/// <summary>
	/// A class that contains information about a Window or 'Pane' to be opened.
	/// </summary>
	/// <remarks>
	/// Note as of 2022-05-26 PrismWindowManager contains restrictions on which combinations of the parameters in 
	/// this class are valid. For example: the pane type must be a criteria pane to use a criteria set view model.
	/// </remarks>
	public class PaneInfo
	{
		/// <summary>
		/// Only the pane type is needed. The other arguments default to no identifier, no view
		/// model, and a view model that may be released.
		/// </summary>
		public PaneInfo(PaneType paneType, object uniqueIdentifier = null, IGarsaliaViewModel viewModel = null, bool viewModelNeverDies = false)
		{
			PaneType = paneType;
			UniqueIdentifier = uniqueIdentifier;
			ViewModel = viewModel;
			ViewModelNeverDies = viewModelNeverDies;
		}

		/// <summary>
		/// Gets what type of pane to open.
		/// </summary>
		public PaneType PaneType
		{
			get;
		}

		/// <summary>
		/// Gets the view model to set as the data context for newly created window.
		/// </summary>
		/// <remarks>The type of this needs to be dynamic in nature</remarks>
		public IGarsaliaViewModel ViewModel
		{
			get;
		}

		/// <summary>
		/// Gets a unique identifer to represent the content of this pane.
		/// </summary>
		public object UniqueIdentifier
		{
			get;
		}

		/// <summary>
		/// The four pane types listed here are the only ones treated as transient.
		/// </summary>
		public static bool IsTransient(PaneType paneType)
		{
			return paneType == PaneType.CrossSection ||
				paneType == PaneType.WatchWindow ||
				paneType == PaneType.CloudToCloud ||
				paneType == PaneType.CloudToCAD;
		}

		/// <summary>
		/// True asks that ViewModel not be released along with the pane.
		/// </summary>
		public bool ViewModelNeverDies
		{
			get;
		}
	}
}
