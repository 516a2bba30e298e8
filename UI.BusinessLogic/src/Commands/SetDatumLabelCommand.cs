using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
	/// <summary>
	/// Sets a feature's datum label in upper case. A blank label also deletes every datum reference
	/// to the feature in GDT checks.
	/// </summary>
	public class SetDatumLabelCommand : CommandBase
	{
		private readonly GeometryConstruction _geometryConstruction;
		private readonly string _newLabel;
		private SetPropertyOrFieldCommand _setDatumLabel;
		private DeleteCommand _deleteCommand;

		public SetDatumLabelCommand(IFacade facade, GeometryConstruction geometryConstruction, string newLabel) : base(facade)
		{
			_geometryConstruction = geometryConstruction;
			_newLabel = newLabel.ToUpper();
		}

		/// <summary>
		/// A call that returns early never creates the nested command, so nothing is placed on the
		/// undo stack.
		/// </summary>
		protected override bool Undoable => _setDatumLabel != null;

		public override async Task Do()
		{
			// Deleting a datum label will delete any checks that are using this datum
			if (!(_geometryConstruction?.Behavior.Settings is GeometryConstructionBehaviorSettings behaviorSettingsToyForDatumLabel))
			{
				throw new CommandFailureException(Strings.Command_Failure);
			}

			// When the label is unchanged only the view is refreshed; the return happens only if a
			// view model is found, and otherwise the same label is set again.
			if (behaviorSettingsToyForDatumLabel.DatumLabel == _newLabel)
			{
				// Typically, some of the commands refresh the vms to access the current state of the view. Since this cmd is not changing any valid data
				// It is getting skipped over by the undo/redo mech and leaving the view in a weird state. It doesn't usually happen because the other part of the cmd 'bubbles' up 
				// to the undo/redo mech somehow.
				if (this.Facade.ViewModelForToy(_geometryConstruction) is GeometryConstructionToyViewModel vm)
				{
					vm.DatumLabel.ProcessorRefresh();
					return; // Exit if setting the datum label to the same thing. 
				}
			}

			var validationMessage = ValidDatumLabel(_newLabel);
			if (validationMessage != null)
			{
				throw new CommandFailureException(validationMessage);
			}

			_setDatumLabel = new SetPropertyOrFieldCommand(Facade, behaviorSettingsToyForDatumLabel, "DatumLabel", _newLabel, _geometryConstruction);
			await DoNestedCommand(_setDatumLabel);

			// Whitespace fails validation, so in practice only an empty label reaches this step.
			if (string.IsNullOrWhiteSpace(_newLabel))
			{
				var cubbiesWhereDatumIsBeingUsed = GetCubbiesWhereThisGeometryIsADatum(_geometryConstruction);
				if (cubbiesWhereDatumIsBeingUsed.Any())
				{
					_deleteCommand = new DeleteCommand(Facade, cubbiesWhereDatumIsBeingUsed, DeletionMode.Default);
					await DoNestedCommand(_deleteCommand);
					ShowDatumLabelDeletionToast(cubbiesWhereDatumIsBeingUsed.Count);
				}
			}

			// Redraw
			RequestDirtSweep();
		}

		public override async Task Undo()
		{
			if (_deleteCommand != null)
			{
				await _deleteCommand.Undo();
			}

			if (_setDatumLabel != null)
			{
				await _setDatumLabel.Undo();
			}

			// Redraw
			RequestDirtSweep();
		}

		public override string Description
		{
			get { return Strings.Set_Datum_Label; }
			set { }
		}

		/// <summary>
		/// Returns only the holders whose parent is the primary, secondary or tertiary datum bucket
		/// of a dependent check. Holders used in other ways are kept.
		/// </summary>
		public static List<Cubby> GetCubbiesWhereThisGeometryIsADatum(GeometryConstruction constructionThatMightBeADatum)
		{
			var cubbiesToDelete = new List<Cubby>();

			foreach (var cubby in constructionThatMightBeADatum.GetCubbiesWhoHoldMe())
			{
				// GD&T checks that depend upon this construction
				var gdtChecksThatDependuponThisConstructionChange = cubby.GetEveryoneWhoMightDependOnMe().OfType<GDTCheckToy>();
				foreach (var gdtCheck in gdtChecksThatDependuponThisConstructionChange)
				{
					var primaryDatumBucket = gdtCheck.GetDatumBucketPrimary();
					var secondaryDatumBucket = gdtCheck.GetDatumBucketSecondary();
					var tertiaryDatumBucket = gdtCheck.GetDatumBucketTertiary();

					var parentOfCubbyHoldingMe = cubby.Parent;
					if (parentOfCubbyHoldingMe is { })
					{
						if (parentOfCubbyHoldingMe == primaryDatumBucket || parentOfCubbyHoldingMe == secondaryDatumBucket || parentOfCubbyHoldingMe == tertiaryDatumBucket)
						{
							cubbiesToDelete.Add(cubby);
						}
					}
				}
			}

			return cubbiesToDelete;
		}

		// Another Validation check
		public static System.Func<string, string> ValidDatumLabel => proposed =>
		{
			// Letters and spaces are allowed and the empty string passes, so "a b" passes and "A1"
			// fails; lower case never gets this far because the constructor converts to upper
			// case.
			if (Regex.IsMatch(proposed, "^[a-z A-Z]+$|^$"))
			{
				return null;
			}

			return Strings.Datums_can_only_contain_the_letters_A_thru_Z_;
		}; // ^ for anchored at beginning $ is anchored at the end. This ensures they can't do a^a, and strings only contain letters or maybe its empty

		public static void ShowDatumLabelDeletionToast(int datumsDeleted)
		{
			var toastVm = new ShowToastPayload()
			{
				ToastTitle = datumsDeleted == 1 ? Strings.DatumRemoved : Strings.DatumsRemoved,
				ToastMessage = datumsDeleted == 1 ? Strings.DatumRemovedFromAGDTCheck : Strings.DatumsRemovedFromAGDTCheck,
			};

			GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(toastVm);
		}
	}
}
