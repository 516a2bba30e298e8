/*
 * Sets the primary and secondary reference datums of one datum bucket on each of a set of GD&T
 * check toys. AddGDTDatumCommand builds one AddSingleGDTDatumCommand per check toy and runs them
 * as nested commands, then refreshes the affected GDT buckets; its Undo runs each child's Undo.
 * Each single command strips the bucket's material modifier, copies the cubbies holding the chosen
 * datums into the bucket, then reapplies the modifier. Passing no datums clears the bucket, and
 * for composite buckets A and B it also clears the lower tiers.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
	public class AddGDTDatumCommand : GDTCommandBase
	{
		private readonly PrescribedChild _datumBucket;
		private System.Collections.Generic.List<AddSingleGDTDatumCommand> _commands;

		public override string Description { get; set; } = Strings.Add_Datum_Reference;

		public AddGDTDatumCommand(IFacade facade, GeometryConstruction primaryReferenceDatum, GeometryConstruction secondaryReferenceDatum, PrescribedChild datumBucket, System.Collections.Generic.IList<GDTCheckToy> checkToys)
			: base(facade, checkToys)
		{
			_datumBucket = datumBucket;
			PrimaryReferenceDatum = primaryReferenceDatum;
			// A secondary datum without a primary is dropped, so it is kept only when a primary is
			// given.
			SecondaryReferenceDatum = PrimaryReferenceDatum == null ? null : secondaryReferenceDatum;
		}

		private GeometryConstruction PrimaryReferenceDatum { get; }

		public GeometryConstruction SecondaryReferenceDatum { get; }

		public override async Task Do()
		{
			// The child commands are created here in Do, so Undo needs Do to have run first.
			_commands = CheckToys.Select(c => new AddSingleGDTDatumCommand(Facade, PrimaryReferenceDatum, SecondaryReferenceDatum, _datumBucket, c)).ToList();
			foreach (var command in _commands)
			{
				await DoNestedCommand(command);
			}

			await UpdateGDTBucket();
		}

		public override async Task Undo()
		{
			foreach (var command in _commands)
			{
				await command.Undo();
			}

			await UpdateGDTBucket();
		}
	}

	internal class AddSingleGDTDatumCommand : CommandBase
	{
		private readonly PrescribedChild _datumBucket;
		/// <summary>
		/// Deletes the lower-tier composite datums; it is created only when this bucket is being
		/// cleared and stays null otherwise.
		/// </summary>
		private DeleteCommand _clearOtherDatumsForFun;

		private RemoveMaterialModifiersFromDatumBucketCommand _removeMatModsFromDatumBucket;
		private CopyCommand _replaceExistingDatums;
		private SetDatumsMaterialModifierCommand _setDatumsMatMod;
		private SetUseLowerTierDatumForCompositeChecksCommand _setLowerTierDatum;

		public override string Description { get; set; } = Strings.Add_Datum_Reference;

		public AddSingleGDTDatumCommand(IFacade facade, GeometryConstruction primaryReferenceDatum, GeometryConstruction secondaryReferenceDatum, PrescribedChild datumBucket, GDTCheckToy checkToy) : base(facade)
		{
			_datumBucket = datumBucket;
			PrimaryReferenceDatum = primaryReferenceDatum;
			CheckToy = checkToy;
			SecondaryReferenceDatum = PrimaryReferenceDatum == null ? null : secondaryReferenceDatum;
		}

		private GeometryConstruction PrimaryReferenceDatum { get; }

		public GDTCheckToy CheckToy { get; }

		public GeometryConstruction SecondaryReferenceDatum { get; }

		/// <summary>
		/// Each read goes through GetPrescribedChildOrAdd, so reading this property can create the
		/// bucket on the check toy.
		/// </summary>
		private Cubby DatumBucket => CheckToy.GetPrescribedChildOrAdd((int)_datumBucket);

		public override async Task Do()
		{
			if (DatumBucket == null)
			{
				throw new CommandFailureException(Strings.Invalid_Inputs_);
			}

			// Material modifiers are removed before the datums are replaced, and the first one
			// found is cached on the nested command so it can be put back afterwards.
			_removeMatModsFromDatumBucket = new RemoveMaterialModifiersFromDatumBucketCommand(this.Facade, _datumBucket, new[] { CheckToy }.ToList()) { BlockSweeps = true };
			await DoNestedCommand(_removeMatModsFromDatumBucket);

			// Nulls are dropped and duplicates merged, so when both datums share a holder cubby it
			// is copied once; with neither datum given, the list is empty.
			var newDatumCubbies = new[]
			{
				PrimaryReferenceDatum?.GetFirstHolderOfMe(),
				SecondaryReferenceDatum?.GetFirstHolderOfMe()
			}.Where(c => c != null).Distinct().ToList();

			_replaceExistingDatums = new CopyCommand(Facade, newDatumCubbies, DatumBucket.Data) { BlockSweeps = true };
			await DoNestedCommand(_replaceExistingDatums);

			var mat = _removeMatModsFromDatumBucket.CachedModifier;
			// None means no modifier was present, so nothing is reapplied and _setDatumsMatMod
			// stays null.
			if (mat != GARSALIA.GDT.GDTMatMod.None)
			{
				_setDatumsMatMod = new SetDatumsMaterialModifierCommand(Facade, mat, _datumBucket, new[] { CheckToy }.ToList()) { BlockSweeps = true };
				await DoNestedCommand(_setDatumsMatMod);
			}

			// Clearing a datum tier also clears the tiers after it: clearing bucket A collects the
			// data of B and C, clearing B collects C, and any other bucket collects nothing.
			if (!newDatumCubbies.Any())
			{
				var otherNonEmptyDatums = new System.Collections.Generic.List<Toy>();
				if (_datumBucket == PrescribedChild.GdtCompDatumBucketA)
				{
					var secondaryThing = CheckToy.GetPrescribedChild((int)PrescribedChild.GdtCompDatumBucketB)?.Data;
					var tertiaryThing = CheckToy.GetPrescribedChild((int)PrescribedChild.GdtCompDatumBucketC)?.Data;
					otherNonEmptyDatums.Add(secondaryThing);
					otherNonEmptyDatums.Add(tertiaryThing);
				}

				if (_datumBucket == PrescribedChild.GdtCompDatumBucketB)
				{
					var tertiaryThing = CheckToy.GetPrescribedChild((int)PrescribedChild.GdtCompDatumBucketC)?.Data;

					otherNonEmptyDatums.Add(tertiaryThing);
					otherNonEmptyDatums = otherNonEmptyDatums.Where(t => t != null).Distinct().ToList();
				}

				// Null entries are filtered out by the null-conditional holder check, and only
				// items that have a holder cubby are deleted.
				var cubbiesHoldingThings = otherNonEmptyDatums.Where(t => t?.GetFirstHolderOfMe() != null).Select(t => t.GetFirstHolderOfMe()).Distinct().ToList();

				if (cubbiesHoldingThings.Any())
				{
					_clearOtherDatumsForFun = new DeleteCommand(Facade, cubbiesHoldingThings, DeletionMode.Default) { BlockSweeps = true };
					await DoNestedCommand(_clearOtherDatumsForFun);
				}
			}

			// With no datums at all, a composite check is told not to use the lower-tier datum at
			// this bucket's datum order.
			if (this.PrimaryReferenceDatum == null && this.SecondaryReferenceDatum == null)
			{
				if (this.CheckToy is GDTCheckCompositeToy compositeToy)
				{
					this._setLowerTierDatum = new SetUseLowerTierDatumForCompositeChecksCommand(Facade, new[] { compositeToy }.ToList(), false, _datumBucket.GetDatumOrderFromPrescribedChild());
					await this.DoNestedCommand(_setLowerTierDatum);
				}
			}
		}

		/// <summary>
		/// Each optional nested step is undone only if Do created it; _replaceExistingDatums exists
		/// whenever Do got past its bucket check.
		/// </summary>
		public override async Task Undo()
		{
			if (_setDatumsMatMod != null)
			{
				await _setDatumsMatMod.Undo();
			}

			await _replaceExistingDatums.Undo();
			if (_removeMatModsFromDatumBucket != null)
			{
				await _removeMatModsFromDatumBucket.Undo();
			}

			if (_clearOtherDatumsForFun != null)
			{
				await _clearOtherDatumsForFun.Undo();
			}

			if (_setLowerTierDatum != null)
			{
				await _setLowerTierDatum.Undo();
			}
		}
	}
}
