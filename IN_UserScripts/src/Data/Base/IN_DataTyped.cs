using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;

namespace IN_UserScripts.Data.Base
{
	/// <summary>
	/// A version of IN_Data that allows a strongly typed ViewModel to be the underlying object.
	/// </summary>
	/// <typeparam name="TViewModel"></typeparam>
	public abstract class IN_DataTyped<TViewModel> : IN_Data
		where TViewModel : IToyViewModel
	{
		/// <summary>
		/// The cast never fails for an object given to the constructor, since the constructor only
		/// accepts TViewModel.
		/// </summary>
		protected TViewModel ViewModel
		{
			get => (TViewModel) Object;
		}

		protected IN_DataTyped(TViewModel item) : base(item) { }
	}
}
