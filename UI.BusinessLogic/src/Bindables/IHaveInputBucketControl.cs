using System.Collections.Generic;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
	/// <summary>
	/// Interface for ViewModels that have a bound input bucket control (ValueHolderControl)
	/// </summary>
	public interface IHaveInputBucketControl : IExposeToy
	{
		/// <summary>
		/// Method that returns a wrapper class with the current inputs and possibility to add an input bucket.
		/// </summary>
		/// <param name="toys"></param>
		/// <returns></returns>
		PromptInputsWrapper GetPromptInputsWrapper(List<Toy> toys);
	}
}
