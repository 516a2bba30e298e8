/*
 * Replaces GD&T check toys with copies of a new check of a different type. The outer command
 * builds one single-swap command for each original check whose type differs from NewCheck, gives
 * each its own copy, runs them as nested commands, and then refreshes the GD&T bucket. Undo and
 * redo replay those stored commands in the same order. Each single swap adds the new check to the
 * original's bucket, deletes the original, applies type-specific defaults, and sends the
 * (original, new) pair to NewCheckToySet; undo sends the pair reversed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
	public class SwapOutCheckToyCommand : GDTCommandBase
	{
		private List<SwapOutSingleCheckToyCommand> _commands;

		public Action<(GDTCheckToy OriginalCheck, GDTCheckToy NewCheck)> NewCheckToySet { get; set; }

		private GDTCheckToy NewCheck { get; }

		public SwapOutCheckToyCommand(
			IFacade facade,
			IList<GDTCheckToy> originalChecks,
			GDTCheckToy newCheck) : base(facade, originalChecks)
		{
			NewCheck = newCheck;
		}

		public override async Task Do()
		{
			// _gdtBuckets comes from the base class; if it is missing, or no new check was given,
			// the command stops with a CommandFailureException.
			if (_gdtBuckets == null || NewCheck == null)
			{
				throw new CommandFailureException(Strings.Invalid_Inputs_);
			}

			//Filter out only the checks that are different type from the new one
			_commands = CheckToys
				.Where(ckToy => ckToy.GetType() != NewCheck.GetType())
				.Select(c => new SwapOutSingleCheckToyCommand(Facade, c, NewCheck.MakeCopy()) { NewCheckToySet = NewCheckToySet }).ToList();

			foreach (var command in _commands)
			{
				await DoNestedCommand(command);
			}

			await UpdateGDTBucket();
		}
		public override async Task Undo()
		{
			// Undo and Redo reuse the commands built in Do, so Do must have run before either of
			// them.
			foreach (var command in _commands)
			{
				await command.Undo();
			}
			await UpdateGDTBucket();
		}

		public override async Task Redo()
		{
			foreach (var command in _commands)
			{
				await command.Redo();
			}
			await UpdateGDTBucket();
		}

		public override string Description { get => Strings.Swap_GD_T_Check; set { } }
	}

	internal class SwapOutSingleCheckToyCommand : CommandBase
	{
		private DeleteCommand _deleteOriginalCheck;
		private DeleteCommand _deleteNewCheck;

		public Action<(GDTCheckToy OriginalCheck, GDTCheckToy NewCheck)> NewCheckToySet { get; set; }

		private GDTCheckToy OriginalCheck { get; }

		private GDTCheckToy NewCheck { get; }

		/// <summary>
		/// The bucket is found again through OriginalCheck each time this property is read.
		/// </summary>
		private IGDTBucket GdtBucket => OriginalCheck.GetFirstGDTBucketHolder();

		public SwapOutSingleCheckToyCommand(
			IFacade facade,
			GDTCheckToy originalCheck,
			GDTCheckToy newCheck) : base(facade)
		{
			OriginalCheck = originalCheck;
			NewCheck = newCheck;
		}

		public override async Task Do()
		{
			// The bucket is found through the original check, so the new check is added before the
			// original is deleted.
			Facade.Building.AddToy(
				GdtBucket.GetGDTBucket(),
				NewCheck.DescriptiveName,
				NewCheck
			);
			_deleteOriginalCheck = new DeleteCommand(Facade, OriginalCheck.GetFirstHolderOfMe().Yield());
			await DoNestedCommand(_deleteOriginalCheck);

			//Use a sensible default tolerance for dimension types.
			if (NewCheck is GDTCheckDimensionToy dim)
			{
				// Dimension checks always get a fresh default tolerance limit instead of whatever
				// tolerance the copy carried.
				dim.Tolerance = new GDTDimensionTolLimit();
			}

			//Populate default cross section criteria
			if (NewCheck.HasCrossSectionCriteria)
			{
				// A value from the settings for this specific check wins; if it is null, the
				// profile's general cross-section tolerance is used.
				var defaultedTolerance = GDTSettings.GetCrossSectionCriteriaValue(NewCheck) ?? OverwriteSettingsProfile<GDTSettings>.Instance.CrossSectionCriteriaTolerance;
				await DoNestedCommand(new SetGDTCrossSectionCriteriaToleranceCommand(Facade, NewCheck.YieldList(), defaultedTolerance));
			}

			//Notify all listeners that the CheckToy has been swapped
			NewCheckToySet?.Invoke((OriginalCheck, NewCheck));
		}

		public override async Task Undo()
		{
			// The first undo deletes the new check through a new nested DeleteCommand; later undos
			// redo that same delete.
			if (_deleteNewCheck == null)
			{
				_deleteNewCheck = new DeleteCommand(Facade, NewCheck.GetFirstHolderOfMe().Yield());
				await DoNestedCommand(_deleteNewCheck);
			}
			else
			{
				await _deleteNewCheck.Redo();
			}

			// The original check comes back by undoing its deletion.
			await _deleteOriginalCheck.Undo();
			//Notify all listeners that the CheckToy has been restored
			NewCheckToySet?.Invoke((NewCheck, OriginalCheck));
		}
		public override async Task Redo()
		{
			await _deleteOriginalCheck.Redo();
			// Redo reverses Undo: the original is deleted again and the new check is restored.
			await _deleteNewCheck.Undo();
			//Notify all listeners that the CheckToy has been swapped
			NewCheckToySet?.Invoke((OriginalCheck, NewCheck));
		}

		public override string Description { get => Strings.Swap_GD_T_Check; set { } }

	}
}
