/*
 * Sets a member on a group of objects like the base setter, but after Do and Undo it reports each
 * affected toy to the building as a cosmetic change instead of requesting a dirt sweep.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetCosmeticPropertyOrFieldInBuildingCommand : SetPropertyOrFieldCommand
    {
        private readonly IEnumerable<GARSALIA.Data.Framework.Toy> toyToRequestCosmeticChange;
        /// <summary>
        /// null is passed to the base as its sweep list, so the base's own notification list stays
        /// empty and only the override below reports changes.
        /// </summary>
        public SetCosmeticPropertyOrFieldInBuildingCommand(IFacade facade, IEnumerable<object> instances, 
            string fieldOrPropName, object newValue, IEnumerable<GARSALIA.Data.Framework.Thing> thingsToRequestDirtSweep) 
            : base(facade, instances, fieldOrPropName, newValue, null)
        {
            // Only Toy entries are kept, and OfType also drops nulls; the query is deferred, so
            // the source is enumerated again on every Do and Undo.
            toyToRequestCosmeticChange = thingsToRequestDirtSweep?.OfType<GARSALIA.Data.Framework.Toy>();
        }
        public SetCosmeticPropertyOrFieldInBuildingCommand(IFacade facade, object instance, string fieldOrPropName,
            object newValue, GARSALIA.Data.Framework.Toy toyToRequestCosmeticChange) : this(facade,
                instance.Yield(), fieldOrPropName, newValue, toyToRequestCosmeticChange.Yield())
        {
        }
        protected override void AfterDo()
        {
            foreach(var toy in toyToRequestCosmeticChange ?? Enumerable.Empty<GARSALIA.Data.Framework.Toy>())
            {
                Facade.Building.OnToyCosmeticChange(toy);
            }
        }
    }
}
