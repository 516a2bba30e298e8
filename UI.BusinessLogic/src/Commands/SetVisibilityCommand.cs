using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{

	/// <summary>
	/// Command to show / hide toys.
	/// </summary>
	public class SetVisibilityCommand : CommandBase
	{
		/// <summary>The gets toy this command was run on</summary>
		public IEnumerable<Toy> Toys { get; }

		/// <summary>Gets the value of visibility state when this command was run.</summary>
		public VisibilityState DesiredVisibilityState { get; }

		/// <summary>
		/// Construct a new <see cref="SetVisibilityCommand"/>
		/// </summary>
		/// <param name="facade"></param>
		/// <param name="toys"></param>
		/// <param name="desiredVisbiVisibilityState"></param>
		public SetVisibilityCommand(IFacade facade, IEnumerable<Toy> toys, VisibilityState desiredVisbiVisibilityState) : base(facade)
		{
			Toys = toys;
			DesiredVisibilityState = desiredVisbiVisibilityState;
		}

		/// <summary>
		/// Save old states and shove in new state.
		/// </summary>
		public override async Task Do()
		{
			// Cleared so each Do records only the states it changes.
			_previousValues.Clear();
			foreach (var toy in Toys)
			{
				SetVisibilityState(toy, DesiredVisibilityState);
			}
		}

		/// <summary>
		/// Iterate down received visibility arguments and set them back
		/// to the previous state.
		/// </summary>
		public override async Task Undo()
		{
			foreach (var pair in _previousValues)
			{
				var tvm = Facade.ViewModelForToy(pair.Key);
				if (tvm != null)
					tvm.VisibilityState = pair.Value;
			}
		}

		/// <summary>
		/// Command description.
		/// </summary>
		public override string Description
		{
			get
			{
				// Anything other than Visible is reported as a hide.
				return DesiredVisibilityState != VisibilityState.Visible ? Strings.Hide : Strings.Show;
			}
			set
			{
				// Read-only.
			}
		}

		/// <summary>
		/// Save old value to dictionary for an Undo.
		/// </summary>
		/// <param name="toy">the toy to change</param>
		/// <param name="vis">the visibility state to apply.</param>
		/// <param name="topLevel">true when called for a toy the command was run on.</param>
		/// <param name="circularSafety">guard against visiting a toy twice.</param>
		private void SetVisibilityState(Toy toy, VisibilityState vis, bool topLevel = true, RecursionSafety circularSafety = null)
		{
			// get the relevant vm, or one that can be wrapped;
			// if neither, return.

			if (toy.GetViewModel(Facade) == null && !ToyViewModelFactory.ShouldWrapToy(toy))
				return;
			// Toys with no view model that would not be wrapped were skipped above, so a view
			// model exists here.
			var tvm = Facade.WaitForToyToBeWrapped(toy);

			// NotApplicable toys are never changed by this command, neither directly nor through
			// a parent.
			if (tvm.VisibilityState == VisibilityState.NotApplicable)
				return;

			// figure out the new state of the tvm

			VisibilityState newState;

			if (topLevel)
				newState = vis;
			else
			{
				// Child toys change only if they follow their ancestor; a child hidden in its own
				// right keeps its state.
				newState = tvm.VisibilityState;
				switch (vis)
				{
					case VisibilityState.Visible:
						if (tvm.VisibilityState == VisibilityState.AncestorHidden)
							newState = VisibilityState.Visible;
						else
							return;
						break;
					case VisibilityState.AncestorHidden:
						if (tvm.VisibilityState == VisibilityState.Visible)
							newState = VisibilityState.AncestorHidden;
						else
							return;
						break;
					// Hiding a parent marks visible children, and children that hide their own
					// children, as hidden with the ancestor, so showing the parent again restores
					// them.
					case VisibilityState.Hidden:
						if (tvm.VisibilityState == VisibilityState.Visible || tvm.VisibilityState == VisibilityState.HiddenWithChildren)
							newState = VisibilityState.AncestorHidden;
						else
							return;
						break;
					case VisibilityState.HiddenWithChildren:
						if (tvm.VisibilityState == VisibilityState.Visible)
							newState = VisibilityState.AncestorHidden;
						else
							return;
						break;
				}
			}

			// save the state - it may change again

			if (!_previousValues.ContainsKey(toy))
				_previousValues[toy] = tvm.VisibilityState;

			// double check desire to hide with ancestor
			if (topLevel && vis == VisibilityState.Visible)
				if (toy is RootToy == false)
				{
					var parent = toy.GetParent().GetToy();
					if (parent is RootToy == false)
					{
						var parentTvm = (parent.GetViewModel(Facade) == null && !ToyViewModelFactory.ShouldWrapToy(parent))
							? null
							: Facade.WaitForToyToBeWrapped(parent);
						if (parentTvm != null && parentTvm.VisibilityState != VisibilityState.NotApplicable && parentTvm.VisibilityState != VisibilityState.Visible)
						{
							newState = VisibilityState.AncestorHidden;
						}
					}
				}

			tvm.VisibilityState = newState;

			// do a recursive push for the subordinates.
			if (circularSafety == null)
				circularSafety = new RecursionSafety();

			// Guards against cycles in the holder graph; the push and pop in finally keep the
			// stack balanced on early returns.
			if (circularSafety.HaveBeenHereBefore(toy))
				return;
			circularSafety.Push(toy);

			try
			{
				// callouts: their visibility depends on regionals.
				if (toy is CalloutToy)
				{
					// Only regional value callouts pass visibility on, and only to their location
					// point.
					var regional = toy as CalloutRegionalValueToy;
					if (regional != null)
						SetVisibilityState(regional.GetLocationPoint() as Toy, newState, false, circularSafety);

					return;
				}

				// other things are not recursive, stop here.
				if (toy is DrawingItemBase)
					return;


				// by default, do the recursive  hiding, with severe recursion protection.
				foreach (var cubby in toy.GetCubbiesWhoHoldMe())
				{
					var holder = cubby.Data;
					var children = holder?.Children.OfType<Cubby>() ?? new List<Cubby>();
					foreach (var ownerCubby in children)
					{
						if (ownerCubby.GetViewModel(Facade) == null && !CubbyViewModel.ShouldWrapCubby(ownerCubby, ownerCubby.GetToy(), Facade, out _))
							continue;
						var ownerCubbyVm = Facade.WaitForCubbyToBeWrapped(ownerCubby);
						var dataToy = ownerCubby.GetToy();
						if (dataToy != null)
						{
							// Reference cubbies are skipped so hiding a toy does not hide toys it
							// merely refers to.
							if (ownerCubbyVm?.IsReference == false)
								SetVisibilityState(dataToy, newState, false, circularSafety);
						}
					}
				}
			}
			finally
			{
				circularSafety.Pop();
			}
		}

		/// <summary>Sets toys to their previous visibility states</summary>
		private Dictionary<Toy, VisibilityState> _previousValues = new Dictionary<Toy, VisibilityState>();
	}

	/// <summary>
	/// User action to show or hide the context toys.
	/// </summary>
	public class SetVisibilityUserAction : UserAction
	{
		public override int Priority { get; } = 210;

		protected override async Task OnExecute()
		{
			// Hides when every context toy is visible or hidden only through an ancestor;
			// otherwise shows, matching the menu title.
			var visState = AreAllToysVisibleOrAncestorHidden() ? VisibilityState.Hidden : VisibilityState.Visible;

			var toysVm = new SetVisibilityCommand(Facade, ContextToys, visState);
			await toysVm.Run();
		}

		protected override bool OnCanExecute()
		{
			// Enabled while at least one context toy is not absolutely hidden.
			return ContextToyViewModels.Any(tvm =>
				tvm.VisibilityState != VisibilityState.NotApplicable);
		}

		public override string MenuTitle
		{
			get
			{
				if (AreAllToysVisibleOrAncestorHidden())
					return Strings.Hide;
				return Strings.Show;
			}
		}

		private bool AreAllToysVisibleOrAncestorHidden()
		{
			return ContextToyViewModels.All(tvm =>
				tvm.VisibilityState == VisibilityState.Visible ||
				tvm.VisibilityState == VisibilityState.AncestorHidden);
		}
	}
}
