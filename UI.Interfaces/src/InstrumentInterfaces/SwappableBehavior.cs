/*
 * Wraps any object as a selectable behavior with a translated display name and tooltip. The name
 * comes from the wrapped object when it is a ConstructionBehavior, otherwise from the optional
 * name delegate. OnCultureChanged raises change notifications for both texts so bindings re-read
 * them. Two instances are equal when their display names and wrapped runtime types match.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.Interfaces.InstrumentInterfaces
{
public class SwappableBehavior : ICultureChanged, INotifyPropertyChanged
{
	private Func<string> _name;
	public SwappableBehavior(object toWrap, Func<string> name = null)
	{
		_name = name;
		// toWrap must be non-null, because GetType on null throws.
		Type = toWrap.GetType();
		Data = toWrap;
	}

	public object Data { get; }
	public Type Type { get; }
	public string DescriptiveName
	{
		get
		{
			// A ConstructionBehavior's own name wins over the delegate; with no name available
			// from either, the result is null.
			if (Data is ConstructionBehavior lcb)
				return (lcb.DescriptiveName)?.Translate();

			return _name?.Invoke().Translate();
		}
	}
	public string ToolTip => string.Format(Strings.Change_to__0_, DescriptiveName);

	public void OnCultureChanged()
	{
		OnPropertyChanged(nameof(SwappableBehavior.ToolTip));
		OnPropertyChanged(nameof(SwappableBehavior.DescriptiveName));
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public override bool Equals(object obj)
	{
		if (!(obj is SwappableBehavior other))
			return false;
		
		return Equals(other);
	}

	protected bool Equals(SwappableBehavior other) => DescriptiveName == other.DescriptiveName && Type == other.Type;

	public override int GetHashCode()
	{
		unchecked
		{
			return ((DescriptiveName != null ? DescriptiveName.GetHashCode() : 0) * 397) ^ (Type != null ? Type.GetHashCode() : 0);
		}
	}
}
}
