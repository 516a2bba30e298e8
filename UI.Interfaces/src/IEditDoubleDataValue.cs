using System;
using System.Linq;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.Interfaces
{
/// <summary>
/// This is the base interface describing a "cbi" or "ceb" data item that we all know and love.
/// </summary>
/// <typeparam name="TBldg">type of the building value (double or int)</typeparam>
/// <typeparam name="TBldgNullable">nullable variant of said type</typeparam>
public interface IEditDoubleDataValue<TBldg, TBldgNullable> : IHaveDataSource<TBldgNullable>
{
	/// <summary>
	/// Gets the actual "live" value that this item is holding (basically from the data source).
	/// </summary>
	TBldg BuildingValue { get; }

	/// <summary>
	/// Gets or sets the on user changed.
	/// </summary>
	/// <value>
	/// The on user changed.
	/// </value>
	Func<ICommandBase> OnUserChanged { get; set; }

	/// <summary>
	/// Gets or sets the on "value changed new" function pointer.
	/// </summary>
	/// <remarks>
	/// This should return a TBldg value that should be assigned to the data source.
	/// </remarks>
	/// <value>
	/// The command when changed.
	/// </value>
	Func<TBldg, ICommandBase> CommandWhenChanged { get; set; }

	/// <summary>
	/// Gets a value indicating whether this editor has focus.
	/// </summary>
	/// <value>
	///   <c>true</c> if this instance has focus; otherwise, <c>false</c>.
	/// </value>
	bool HasFocus { get; }

	/// <summary>
	/// Gets or sets the minimum value.
	/// </summary>
	/// <value>The minimum value.</value>
	TBldg MinValue { get; set; }

	/// <summary>
	/// Gets or sets the maximum value.
	/// </summary>
	/// <value>The maximum value.</value>
	TBldg MaxValue { get; set; }

	// I don't understand at all the dichotomy of these two props (RawDisplayValue, BindableText)
	// reasoning is, we have a case in truthstrike with a regular editor where this editableDataValue is bound
	// to two different semantic sets of data (target plus, and target).
	//
	// The data model specifies extents to have a ClampMin and ClampMax on them, that basically defines
	// the class as an IClickerDoubleData.  That means we expect this to display like a normal click-able text
	// box thing.
	//
	// Instead, by some magic wizardry I do not understand, this (wrongly I believe) gets bound to IBoundingCriteria
	// (which doesn't even support this...it's a mockup set of clampmin/clamp Max properties).
	//
	// I'm betting a refactor of this class and the class specifying ITargetPointDelta would help us with this, but I
	// don't grok that area of the code enough yet.

	/// <summary>
	///
	/// Gets the raw display value. craziness
	/// </summary>
	TBldg RawDisplayValue { get; }

	/// <summary>
	/// Setter: 
	/// It should a string that is representative of the specified value.  Typically by calling
	/// ToString() on the building type.  Here, we will try parse it.
	/// 
	/// Getter:
	/// May return a string when someone wants to store a value 
	/// </summary>
	string BindableText { get; set; }
}

/// <summary>
/// Base for anything reading through a DataSource func. The value type is nullable so no data can
/// be expressed.
/// </summary>
public interface IHaveDataSource<TBldgNullable> : IRefreshable
{
	/// <summary>
	/// Gets or sets the data source func pointer.
	/// </summary>
	/// <value>
	/// The data source.
	/// </value>
	Func<TBldgNullable> DataSource { get; set; }

	/// <summary>
	/// Gets or sets the enabled check.
	/// </summary>
	/// <value>
	/// The enabled.
	/// </value>
	Func<bool> EnabledCheck { get; set; }

	/// <summary>
	/// Gets a value indicating whether this instance is enabled.
	/// </summary>
	/// <value>
	///   <c>true</c> if this instance has datasouce and is enabled; otherwise, <c>false</c>.
	/// </value>
	bool IsEnabled { get; }

	/// <summary>
	/// Gets whether this item has a data source or not.
	/// </summary>
	/// <value>
	///   <c>true</c> if this instance has data source; otherwise, <c>false</c>.
	/// </value>
	/// <remarks>
	/// AKA: "IsLegit..."
	/// </remarks>
	bool HasDataSource { get; }
}
}
