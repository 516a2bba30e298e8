/*
 * Pairs one toy with delegates that read and write its tolerance, so callers use GetTolerance and
 * SetToleranceOnToy without knowing where the tolerance lives. The factories cover three cases.
 * Linear tolerance view models resolve the toy's wrapped view model through the facade on every
 * call. Typed toys cast back to TToy, and criteria sets get or create the tolerance for a tag and
 * store it with SetOrAdd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Write an EditToleranceHelper when you have a tolerance which belongs to one Toy, and there may not be other things specifying
    /// the way the tolerance is to be edited, or the way the tolerance is stored. This class will combine the functionality of 
    /// GetToleranceValue, EditToleranceAction, and CommitToleranceValue
    /// </summary>
    public class EditToleranceHelper
    {
        public Toy Toy { get; }
        private Func<Toy, ToleranceDouble> GetToleranceFromToy { get; }

        public Action<Toy, ToleranceDouble> SetToleranceOnToy { get; }

        public EditToleranceHelper(Toy toy, Func<Toy, ToleranceDouble> getToleranceFromToy, Action<Toy, ToleranceDouble> setToleranceOnToy)
        {
            Toy = toy;
            GetToleranceFromToy = getToleranceFromToy;
            SetToleranceOnToy = setToleranceOnToy;
        }

        /// <summary>
        /// Builds the same delegates as GetLinearToleranceHelper: each read or write waits for the
        /// toy's wrapped view model instead of using toyVm directly.
        /// </summary>
        public EditToleranceHelper(IHaveLinearToleranceValue toyVm)
            : this(toyVm.GetToy(), toy => ((IHaveLinearToleranceValue)toyVm.Facade.WaitForToyToBeWrapped(toy)).GetToleranceDouble, (toy, newTolerance) => ((IHaveLinearToleranceValue)toyVm.Facade.WaitForToyToBeWrapped(toy)).SetToleranceDouble(newTolerance) ) { }


        public static EditToleranceHelper GetLinearToleranceHelper(IHaveLinearToleranceValue toyVm )
        {
            return new EditToleranceHelper(toyVm.GetToy(),
                toy => ((IHaveLinearToleranceValue)toyVm.Facade.WaitForToyToBeWrapped(toy)).GetToleranceDouble,
                (toy, newTolerance) => ((IHaveLinearToleranceValue)toyVm.Facade.WaitForToyToBeWrapped(toy)).SetToleranceDouble(newTolerance)) ;
        }

        public static EditToleranceHelper GetToleranceHelperForToyType<TToy>(TToy toyOfType, Func<TToy, ToleranceDouble> getToleranceFromToy, Action<TToy, ToleranceDouble> setToleranceOnToy) where TToy : Toy
        {
            return new EditToleranceHelper(toyOfType,
                toy => getToleranceFromToy((TToy)toy),
                (toy, newTol) => setToleranceOnToy((TToy)toy, newTol));
        }

        public static List<EditToleranceHelper> GetLinearToleranceHelpers(IEnumerable<IHaveLinearToleranceValue> toleranceValues)
        {
            return toleranceValues.Select(GetLinearToleranceHelper).ToList();
        }

        public static EditToleranceHelper GetCriteriaEditToleranceHelper( ITolerancedCriteriaSet critSet, Criteria.Type tag)
        {
            // With as, Toy is null when critSet is not a Toy. Reading creates the tag's tolerance
            // if it is missing, and writing replaces or adds the item for that tag.
            return new EditToleranceHelper(critSet as Toy,
                toy => ToleranceHelper.GetOrCreateTolerance((ITolerancedCriteriaSet) toy, tag),
                (toy, tolerance) => ( (ITolerancedCriteriaSet) toy).CriteriaTolerances.SetOrAdd( new ToleranceItem(tag,tolerance)));
        }

        /// <summary>
        /// Calls the getter delegate on every access; nothing is cached.
        /// </summary>
        public ToleranceDouble GetTolerance => GetToleranceFromToy(Toy);
    }
}
