/*
 * Sets the zone type of several GDT checks through TolAndMaterialModifierGDTWrapper and restores
 * the earlier zone types on undo. Do reads each check's current zone type with the same wrapper
 * before writing, and both Do and Undo refresh the GDT bucket.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables.Components;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetGDTZoneTypeCommand : GDTCommandBase
    {
        public override string Description { get; set; }

        private readonly MergedZoneTypeForUi _newZoneType;

        private Dictionary<GDTCheckToy, MergedZoneTypeForUi> _previousZoneTypes;

        public SetGDTZoneTypeCommand(
            IFacade facade,
            List<GDTCheckToy> checkToys,
            MergedZoneTypeForUi newZoneType ) :
            base(
                facade,
                checkToys )
        {
            _newZoneType = newZoneType;
        }

        public override async Task Do()
        {
            // Undo relies on this snapshot, so Do must run before Undo.
            _previousZoneTypes = CheckToys.ToDictionary( c => c, TolAndMaterialModifierGDTWrapper.GetZoneTypeForCheckToy );
            CheckToys.ForEach( c => TolAndMaterialModifierGDTWrapper.SetZoneType( c, _newZoneType ) );

            await UpdateGDTBucket();
        }

        public override async Task Undo()
        {
            // Restores each check separately, so checks that had different zone types each return
            // to their own value.
            _previousZoneTypes.ForEach( c => TolAndMaterialModifierGDTWrapper.SetZoneType( c.Key, c.Value ) );

            await UpdateGDTBucket();
        }
    }
}
