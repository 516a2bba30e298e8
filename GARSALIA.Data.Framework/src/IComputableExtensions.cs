/*
 * Helpers that resolve an IComputable's inputs and outputs through prescribed tags. Input tags map
 * to child cubbies, or all child cubbies count as inputs when none are prescribed. Output tags map
 * to child toys. AreInputsClean gates recomputation in a sweep, OnThingChanged decides whether a
 * change dirties the computable, and the rest set, clear or look up outputs.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Framework
{
	public static class IComputableExtensions
	{
		/// <summary>
		/// True with no inputs; null input toys are ignored; otherwise every input toy and its
		/// computational descendants must be clean.
		/// </summary>
		public static bool AreInputsClean(this IComputable toy)
		{
			List<Cubby> cubbies = toy.GetInputCubbies();

			if (cubbies == null || cubbies.Count < 1)
			{
				return true;
			}

			return cubbies.Select(cub=>cub.GetToy()).Where(t => t != null).All(
				toyPc => !toyPc.AmIOrMyComputationalDescendentsDirty());
		}

		public static List<Cubby> GetInputCubbies(this IComputable toy)
		{
			List<int> prescribedChildTags = toy.GetPrescribedInputs();

			// Without prescribed input tags every child cubby is an input; tags that resolve to no
			// cubby are dropped.
			if (prescribedChildTags == null || prescribedChildTags.Count < 1)
			{
				return toy.GetChildCubbies();
			}

			return prescribedChildTags.Select(toy.GetPrescribedChild).Where(cub => cub != null).ToList();
		}

		public static bool IsPrescribedInput(this IComputable toy, Cubby childCub)
		{
			List<int> prescribedChildTags = toy.GetPrescribedInputs();

			if (prescribedChildTags == null || prescribedChildTags.Count < 1)
			{
				return true;
			}

			// With prescribed inputs, a cubby with ChildTag 0 is never an input.
			if (childCub.ChildTag == 0)
			{
				return false;
			}

			return prescribedChildTags.Contains(childCub.ChildTag);
		}

		public static List<Thing> GetComputedDependents(this IComputable toy)
		{
			List<Thing> computedDependents = new List<Thing>();

			List<int> prescribedOutputTags = toy.GetPrescribedOutputs();

			// Null tags give an empty list; tags resolving to no toy are skipped.
			if (prescribedOutputTags == null)
			{
				return computedDependents;
			}

            IEnumerable<Toy> oTags = prescribedOutputTags.Select(toy.GetPrescribedChildsToy).Where(child => child != null);
			computedDependents.AddRange(oTags);

			return computedDependents;
		}

		public static bool OnThingChanged(this IComputable toy, Thing changedItem,Thing prevItemInAffectedList)
		{
			//we have to compute something that was changed...
			if (toy == changedItem)
			{
				toy.Dirty = true;
				return true;
			}

			//this is the case where the item that changed is specifically turning to see through so we can't call its dependents dirty
			if (changedItem.BlockChangePropagation == true)
			{
				return false;
			}

			if (toy is Toy tItem && tItem.OnThingChangedEx(changedItem, prevItemInAffectedList))
			{
				return true;
			}

			List<Cubby> inputCubbies = toy.GetInputCubbies();

			// With no inputs the toy is left as it is and reported unaffected.
			if ((inputCubbies?.Count ?? 0) < 1)
			{
				return false;
			}

			//if the node is not prescribed, we want children who
			//don't see through, but holders of changed thing
			//if the node is prescribed, we want children who ARE specifically prescribed inputs,
			//and the change we are comparing with is those very prescribed inputs....
			foreach (var cub in inputCubbies)
			{
				if (cub == null)
				{
					continue;
				}

                var item = cub.GetToy();
                // An input matches when its toy is the changed or previous item, or its cubby is
                // the changed item.
                if (item == changedItem ||
                     item == prevItemInAffectedList ||
                      cub == changedItem)
                {
                    toy.Dirty = true;
                    return true;
                }

                if (item == null)
                {
                    continue;
                }

                // Otherwise any descendant cubby of the input toy, or that cubby's toy, matching
                // the changed or previous item also dirties this toy.
                bool childOrHolderChagned = item.GetAllDescendents(false, false).Any(cubby=>
                cubby == changedItem ||
                    changedItem == cubby.GetToy() ||
                    cubby == prevItemInAffectedList ||
                    prevItemInAffectedList == cubby.GetToy()) ;

				if (childOrHolderChagned)
				{
					toy.Dirty = true;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sets the flag on each output toy that supports dirt management and returns those toys.
		/// </summary>
		public static List<IDirtManagement> SetPrescribedOutputsDirtyFlag(this IComputable toy, bool dirty)
		{
			List<IDirtManagement> changed = new List<IDirtManagement>();

			List<int> prescribedOutputTags = toy.GetPrescribedOutputs();

			if (prescribedOutputTags == null)
			{
				return changed;
			}

            foreach (var oTag in prescribedOutputTags)
            {
                if (toy.GetPrescribedChildsToy(oTag) is IDirtManagement pch)
                {
                    pch.Dirty = dirty;
                    changed.Add(pch);
                }
            }

			return changed;
		}

		/// <summary>
		/// Each output toy is marked clean and detached from all its holders; tags with no toy are
		/// skipped.
		/// </summary>
		public static void PrepareForRemoval(this IComputable computable)
		{
			var outputTags = computable.GetPrescribedOutputs();

			if (outputTags == null)
			{
				return;
			}

			foreach (var tag in outputTags)
			{
				var toy = computable.GetPrescribedChildsToy(tag);

				if (toy is IDirtManagement dm)
				{
					dm.Dirty = false;
				}

				toy?.RemoveAllHoldersOfMe();
			}
		}

		public static bool IsToyMyComputedOutput(this IComputable computable, Toy toy)
		{
			var outputTags = computable.GetPrescribedOutputs();

			if (outputTags == null)
			{
				return false;
			}

			return outputTags.Select(computable.GetPrescribedChildsToy).Any(presOutToy => presOutToy == toy);
		}

		public static Cubby GetComputedOutputHoldingToy(this IComputable computable, Toy toy)
		{
			var outputTags = computable.GetPrescribedOutputs();

			if (outputTags == null)
			{
				return null;
			}

			// First prescribed output cubby holding the toy, or null; unresolved cubbies are
			// skipped by the null check.
			return outputTags.Select(computable.GetPrescribedChild).FirstOrDefault(pc => pc?.Data == toy);
		}
	}
}
