using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;

namespace UI.BusinessLogic.Commands
{
	/// <summary>
	/// In charge of setting up any visibility, sweeps etc., when a user changes the target physical toy for a construction
	/// </summary>
	public class MeasurementTargetChangedCommand : CommandBase
	{
		private readonly IMeasurementTarget _oldTgt;
		private readonly IMeasurementTarget _newTgt;
		private readonly Instrument _instrument;
		private readonly List<ICommandBase> _commands = new List<ICommandBase>();

		/// <summary>
		/// Either target may be null; the clip, bucket and graphics paths below each handle a null
		/// target on its own.
		/// </summary>
		public MeasurementTargetChangedCommand(IFacade facade, IMeasurementTarget oldTarget, IMeasurementTarget newTarget, Instrument instrument)
		: base(facade)
		{
			_oldTgt = oldTarget;
			_newTgt = newTarget;
			_instrument = instrument;
		}

		public override async Task Do()
		{
			// If the old target is a Construction with auto behavior, it's about to become unknown. 
			// We need to bake down the behavior, because it decides what the nominal is.
			if (_oldTgt is Construction oldTargetAsConstruction && oldTargetAsConstruction.Behavior is AutoFeatureBehavior)
			{
				// Bake constructions
				var actualBehavior = oldTargetAsConstruction.GetActualBehavior();
				// An auto behavior that resolves to unknown has nothing to bake, so no bake
				// command is recorded for it.
				if (actualBehavior.GetType() != typeof(UnknownBehavior))
				{
					var bakeCmd = new BakeBehaviorCommand(Facade, oldTargetAsConstruction, actualBehavior);
					await DoNestedCommand(bakeCmd);
					_commands.Add(bakeCmd);
				}
			}

			// The casts run before the null-conditional, so a non-null target that is not a
			// MetrologyBuildingToy throws here rather than yielding null.
			var oldClip = ((MetrologyBuildingToy)_oldTgt)?.GetCloudWeClip();
			var newClip = ((MetrologyBuildingToy)_newTgt)?.GetCloudWeClip();

			SetVisibilityCommand cmd;
			if (oldClip != null || newClip != null)
			{
				Toy toHide;
				VisibilityState visToGive;

				// When both targets have a clip, only the old target is hidden; the new one is
				// left as it is.
				if (oldClip != null)
				{
					toHide = (Toy)_oldTgt;
					visToGive = VisibilityState.Hidden;
				}
				else
				{
					toHide = (Toy)_newTgt;
					visToGive = VisibilityState.Visible;
				}

				cmd = new SetVisibilityCommand(Facade, toHide.Yield(), visToGive);
				await DoNestedCommand(cmd);
				_commands.Add(cmd);
			}

			// Hide old bucket
			var oldBucket = (_oldTgt as Construction)?.GetInputBucket();
			if (oldBucket != null)
			{
				// The old bucket stays on screen rather than hidden.
				cmd = new SetVisibilityCommand(Facade, oldBucket.Yield(), VisibilityState.Visible);
				await DoNestedCommand(cmd);
				_commands.Add(cmd);
			}

			// Show new bucket
			var newBucket = (_newTgt as Construction)?.GetInputBucket();
			if (newBucket != null)
			{
				cmd = new SetVisibilityCommand(Facade, newBucket.Yield(), VisibilityState.Visible);
				await DoNestedCommand(cmd);
				_commands.Add(cmd);
			}

			// Runs after every nested command so the sweep and redraw see the final visibility
			// state.
			RequestDirtSweep();
			UpdateGraphicsAndUi();
		}

		public override async Task Undo()
		{
			// Reverses the list in place, so Undo runs the nested commands newest first and leaves
			// the list reversed; Redo reverses it back, giving original order again. The two must
			// alternate or the order goes wrong.
			_commands.Reverse();
			for (int i = 0; i < _commands.Count; i++)
			{
				await _commands[i].Undo();
			}

			RequestDirtSweep();
			UpdateGraphicsAndUi();
		}

		public override async Task Redo()
		{
			_commands.Reverse();
			for (int i = 0; i < _commands.Count; i++)
			{
				await _commands[i].Redo();
			}

			RequestDirtSweep();
			UpdateGraphicsAndUi();
		}

		public override string Description { get; set; }

		private void UpdateGraphicsAndUi()
		{
			var instVm = (IInstrumentToyViewModel)Facade.ViewModelForToy(_instrument);
			if (instVm != null)
			{
				// Update the instrument graphics & display. we don't know where it is coming from, but since we just changed the display,
				// it's pretty much a guarantee that it'll be here and that we need to update it.
				Facade.GraphicsPaneMgr.UpdateGraphicsForObjects(instVm.Yield(), updateLevel: 999);

				// Sometimes we'll need to redraw criteria that connect to this construction, as well.
				// if the old thing has a model, and the new one obviously has a different model, we're going to need to redraw
				// anything that points at either of them
				var vm = Facade.WaitForToyToBeWrapped((Toy)_newTgt);

				// Criteria are pushed only for the instrument driving the primary HUD, and never
				// under unit tests, where no panel exists.
				if (instVm.LiveInstrument?.PrimaryHudModel == true)
				{
					// Auto-add criteria that connect it.
					var crit = vm as ICriteria;
					if (crit != null && !Globals.InUnitTest)
					{
						((PushToCriteriaPanelUserAction)Facade.UserActions.PushToCriteriaPanelUserAction).PushToCriteriaPanel(crit.YieldList(), false);
					}
				}

				UpdateGraphicsBasedOnTargetChange(vm);
			}
			else
			{
				// Otherwise, we have changed the color on a bunch of things, so do a big GC
				Facade.RequestGraphicsUpdateForAllObjects();
			}

			Facade.InstManager.InstrumentCamera.ForceUpdate();
		}

		/// <summary>
		/// Update the graphics for things touching the old target and things touching the new target.
		/// If either target is missing, update graphics for everything.
		/// </summary>
		private void UpdateGraphicsBasedOnTargetChange(IToyViewModel newTargetVm)
		{
			if (_oldTgt == null || _newTgt == null)
			{
				Facade.RequestGraphicsUpdateForAllObjects();
				return;
			}

			// If we're not given i-computables, take the i-computable that holds them for graphical purposes.
			Toy oldTgt;
			if (_oldTgt is IComputable)
			{
				oldTgt = (Toy)_oldTgt;
			}
			else
			{
				// Falls back to the target itself when it has no holding computable, so oldTgt is
				// never null past this point.
				oldTgt = (Toy)((Toy) _oldTgt).GetMyIComputable(true, false) ?? (Toy)_oldTgt;
			}

			Toy newTgt;
			if (_newTgt is IComputable)
			{
				newTgt = (Toy)_newTgt;
			}
			else
			{
				newTgt = (Toy)((Toy)_newTgt).GetMyIComputable(true, false) ?? (Toy)_newTgt;
			}

			var oldVm = Facade.ViewModelForToy(oldTgt);
			var newVm = Facade.ViewModelForToy(newTgt);

			// Either view model may be null here; duplicates are possible when old and new share a
			// holder.
			var partialsToUpdate = new List<IToyViewModel> { oldVm, newVm };

			// grab descendants if any of these things are in a nest
			var oldHolderVm = Facade.ViewModelForCubby(oldTgt.GetFirstHolderOfMe());
			if (oldHolderVm != null)
			{
				partialsToUpdate.AddRange(oldHolderVm.GetWrappedDescendantToyViewModels());
			}

			var newHolderVm = Facade.ViewModelForCubby(newTgt.GetFirstHolderOfMe());
			if (newHolderVm != null)
			{
				partialsToUpdate.AddRange(newHolderVm.GetWrappedDescendantToyViewModels());
			}

			Facade.GraphicsPaneMgr.UpdateGraphicsForObjects(partialsToUpdate, updateLevel: 999);
		}
	}
}
