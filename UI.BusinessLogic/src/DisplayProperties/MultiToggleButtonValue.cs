/*
 * Drives a group of toggle buttons as one toggle. An internal MultiButtonValue supplies the label,
 * enabled, visibility and alignment behaviour. The shown state is true only when every inner
 * toggle is on. Setting State pushes the new value into each inner toggle and runs their click
 * commands, then refreshes the label and flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Settings;

namespace UI.BusinessLogic.DisplayProperties
{
	public class MultiToggleButtonValue : ToggleButtonValue, IMultiValue
	{
		private readonly MultiButtonValue _wrapper;
		private readonly IList<ToggleButtonValue> _values;

		public MultiToggleButtonValue(IFacade facade, IEnumerable<ToggleButtonValue> valuesIn, IEnumerable<object> data,
			Func<IMultiPanel> panel) : base(() => valuesIn.FirstOrDefault()?.Label,
										(() => valuesIn.First().ButtonLabel))
		{
			_values = valuesIn as IList<ToggleButtonValue> ?? valuesIn.ToList();
			_wrapper = new MultiButtonValue(facade, _values, data, panel);

			_buttonLabelFunc = () =>
				{
					var first = _values.First();
					// The common button label is shown; otherwise the watermark is shown.
					if (_values.Skip(1).All(v => v.ButtonLabel == first.ButtonLabel))
					{
						return first.ButtonLabel;
					}

					return DisplayProperty.MultipleWatermark;
				};

			Panel = panel;
			Label = _wrapper.Label;
			EnabledCheck = _wrapper.EnabledCheck;
			DataSource = () =>
				{
					var res = _values.First().State;
					// States true, true, false give false, and all true gives true.
					return _values.Skip(1).All(v => v.State == res) && res;
				};
			VisibilityCheck = _wrapper.VisibilityCheck;
			// ReSharper disable once ImplicitlyCapturedClosure
			Alignment = _wrapper.Alignment;

			// Clicks do nothing here because the State setter does the work.
			OnUserClicked = () => null;
		}

		public override bool State
		{
			get { return base.State; }
			set
			{
				// An unchanged value returns early, so nothing is propagated.
				if (value == State)
				{
					return;
				}

				base.State = value;

				UpdateState(value);
			}
		}
		private async void UpdateState(bool state)
		{
			Func<ICommandBase> command = null;
			foreach (var toy in _values)
			{
				// The handler is detached while State is assigned and restored afterwards.
				command = toy.OnUserClicked;
				toy.OnUserClicked = null;
				toy.State = state;
				toy.OnUserClicked = command;

				// Toys marked IActOnAllToysInPropertyPanel are not run per item. Their handler
				// stays in `command` only if no later toy replaces it.
				if (toy is IActOnAllToysInPropertyPanel || command == null)
				{
					continue;
				}

				var buildCommand = command.Invoke();
				if (buildCommand != null)
				{
					await buildCommand.Run();
				}

				command = null;
			}

			// With toys A (plain) and then B (marked), A's command runs in the loop and B's runs
			// once here.
			var cmd = command?.Invoke();
			if (cmd != null)
			{
				await cmd.Run();
			}

			// This runs after all commands finish, so the raised label and flags reflect the new
			// states.
			ProcessorRefresh();
		}

		public override void ProcessorRefresh()
		{
			base.ProcessorRefresh();
			Label = _wrapper.Label;
			RaisePropertyChanged("Label");
			RaisePropertyChanged("IsEnabled");
			RaisePropertyChanged("IsVisible");
		}

		/// <inheritdoc />
		public Func<IMultiPanel> Panel { get; }
	}
}
