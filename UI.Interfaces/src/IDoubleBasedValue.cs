using System.Runtime.CompilerServices;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
namespace UI.Interfaces
{
/// <summary>
/// Adds the display-side state (invalid text, watermark, label, mixed values) on top of the
/// editable value.
/// </summary>
public interface IDoubleBasedValue<TBldg, TBldgNullable> : IEditDoubleDataValue<TBldg, TBldgNullable>
{
	/// <summary>
	/// Gets a value indicating whether the displayed value for this guy is nominally invalid.
	/// </summary>
	/// <value>
	/// <c>true</c> if [display value is invalid]; otherwise, <c>false</c>.
	/// </value>
	bool DisplayValueIsInvalid { get; }

	/// <summary>
	/// The text to display when the data is invalid.  Typically "----"
	/// </summary>
	string InvalidValueText { get; }

	/// <summary>
	/// For things like "Min" below the data, this text is bound here.  It should only
	/// appear while nothing has focus.
	/// </summary>
	string WatermarkText { get; }

	/// <summary>
	/// For things like (X:) to the left of the edit box, this is the bound text value.
	/// </summary>
	string Label { get; }

	/// <summary>
	/// Gets or sets a value indicating whether this instance represents different
	/// value.
	/// </summary>
	/// <value>
	/// <c>true</c> if [represents different value]; otherwise, <c>false</c>.
	/// </value>
	bool RepresentsDifferentValues { get; set; }
}
}
