/*
 * Removes the material modifier toys from one datum bucket of each given check toy and remembers
 * each toy's previous modifier, so Undo can reapply it through SetDatumsMaterialModifierCommand.
 * CachedModifier exposes the removed modifier to callers that restore it after changing the
 * datums.
 */
using System;
using System.Collections.Generic;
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
	public class RemoveMaterialModifiersFromDatumBucketCommand : CommandBase
	{
		private readonly Dictionary<GDTCheckToy, GARSALIA.GDT.GDTMatMod> _previousMatMods = new Dictionary<GDTCheckToy, GARSALIA.GDT.GDTMatMod>();
		private readonly PrescribedChild _datumBucket;
		public List<GDTCheckToy> CheckToys { get; }

		private List<Cubby> DatumBuckets => CheckToys.Select(c => c.GetPrescribedChildOrAdd((int)_datumBucket)).ToList();

		public GARSALIA.GDT.GDTMatMod CachedModifier { get; private set; }

		public RemoveMaterialModifiersFromDatumBucketCommand(IFacade facade, PrescribedChild datumBucket, List<GDTCheckToy> checkToys) : base(facade)
		{
			CheckToys = checkToys;
			_datumBucket = datumBucket;
		}

		public override async Task Do()
		{
			_previousMatMods.Clear();
			// DatumBuckets has one entry per check toy, so this fails only for an empty list.
			if (!DatumBuckets.Any())
			{
				throw new CommandFailureException(Strings.Invalid_Inputs_);
			}

			CheckToys.ForEach(checkToy =>
			{
				var existingModifierToys = GetMaterialModifiersFromThing(checkToy.GetPrescribedChildOrAdd((int)_datumBucket));
				var theValue = existingModifierToys.FirstOrDefault();
				// Only the first modifier is recorded, so Undo reapplies just that one; a toy
				// listed twice makes Dictionary.Add throw.
				_previousMatMods.Add(checkToy, theValue?.Mod ?? GARSALIA.GDT.GDTMatMod.None);

				// Overwritten for each toy, so with several toys it holds the last toy's first
				// modifier, or None.
				CachedModifier = existingModifierToys.FirstOrDefault()?.Mod ?? GARSALIA.GDT.GDTMatMod.None;
				foreach (var existingModifierToy in existingModifierToys)
				{
					this.Facade.Building.RemoveToy(existingModifierToy);
				}
			});
		}

		public override async Task Undo()
		{
			foreach (var kvpInfo in _previousMatMods)
			{
				var cmd = new SetDatumsMaterialModifierCommand(this.Facade, kvpInfo.Value, _datumBucket, new[] { kvpInfo.Key }.ToList());
				await DoNestedCommand(cmd);
			}

			RequestDirtSweep();
		}

		public override string Description { get; set; }

		/// <summary>
		/// Modifiers sit two levels down, in the child cubbies of the cubbies under the thing's
		/// toy; a null thing gives null.
		/// </summary>
		public static List<GDTMatModToy> GetMaterialModifiersFromThing(Thing thing)
		{
			return thing?.GetToy().Children.OfType<Cubby>().SelectMany(cub => cub.GetChildCubbies()).Select(cub => cub.GetToy()).OfType<GDTMatModToy>().ToList();
		}
	}
}
