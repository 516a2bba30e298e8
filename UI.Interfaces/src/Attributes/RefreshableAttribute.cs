using System;

namespace UI.Interfaces.Attributes
{
	/// <summary>
	/// Declares a data element (Field or Property) to be refreshable, and to be processed with some sort of generated
	/// code in the Taurus that will "insert" refresh hooks into that property set.
	///
	/// Hooks will pass the ParameterRedrawContext to the inserted method
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class RefreshableAttribute : Attribute
	{
		/// <summary>
		/// Marker only. It has no data; the processing that looks for it does the work.
		/// </summary>
		public RefreshableAttribute()
		{
		}
	}
}
