/*
 * Sets the material modifier on several GDT checks and restores the earlier modifiers on undo. Do
 * records each check's current modifier through MaterialModifierWrapper, using the same lower-tier
 * flag, and then writes the new one. Both Do and Undo refresh the GDT bucket afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using UI.BusinessLogic.Bindables.Components;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetGDTCheckMaterialModifierCommand : GDTCommandBase
    {
        public override string Description { get; set; }

        private readonly GDTMatMod _newMatMod;
        /// <summary>
        /// When true, composite true-position checks get the lower-tier modifier instead of the
        /// main one. Basic checks ignore this flag.
        /// </summary>
        private readonly bool _usedForLowerTier;

        private Dictionary<GDTCheckToy, GDTMatMod> _previousValues;

        public SetGDTCheckMaterialModifierCommand(
            IFacade facade,
            GDTMatMod newMatMod,
            List<GDTCheckToy> checkToys,
            bool usedForLowerTier = false ) :
            base(
                facade,
                checkToys )
        {
            _newMatMod = newMatMod;
            _usedForLowerTier = usedForLowerTier;
        }

        /// <summary>
        /// Checks matching neither type are left unchanged. The two type tests are independent, so
        /// a type matching both would have both fields written.
        /// </summary>
        private void SetMatMod(GDTCheckToy checkToy, GDTMatMod value)
        {
            if ( checkToy is GDTCheckBasicTolWithMatModToy basic )
            {
                basic.Mod = value;
            }
            if ( checkToy is GDTCheckCompositeTruePositionToy comp )
            {
                if (_usedForLowerTier)
                {
                    comp.ModLowerTier = value;
                }
                else
                {
                    comp.Mod = value;
                }
            }
        }


        public override async Task Do()
        {
            // The snapshot has to read the same field that SetMatMod writes, which is why the
            // lower-tier flag is passed along.
            _previousValues = CheckToys.ToDictionary( c => c, c => MaterialModifierWrapper.GetMatModToy( c, _usedForLowerTier ) );
            CheckToys.ForEach( c => SetMatMod( c, _newMatMod ) );

            await UpdateGDTBucket();
        }

        public override async Task Undo()
        {
            _previousValues.ForEach( c => SetMatMod( c.Key, c.Value ) );

            await UpdateGDTBucket();
        }
    }
}
