/*
 * Narrows the base visibility rule, so these GD&T controls hide whenever any selected check is a
 * dimension check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables.Components
{
    public class NonDimensionRefreshableGDTBase : RefreshableGDTBase<GDTCheckToy>
    {
        public NonDimensionRefreshableGDTBase(Action refreshParent, IFacade facade, Func<IList<GDTCheckToy>> getChecks)
            : base(refreshParent, facade, getChecks)
        {
        }

        public override bool IsVisible =>
            base.IsVisible &&
            !CheckToys.Any(c => c is GDTCheckDimensionToy);
    }
}
