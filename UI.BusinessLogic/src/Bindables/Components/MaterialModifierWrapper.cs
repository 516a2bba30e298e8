/*
 * Offers the material modifier of the selected checks as a combo box. MatModToy reads the modifier
 * from each check and shows a watermark entry when they disagree. Choosing an entry runs a command
 * that sets that modifier on all the checks. With the lower-tier flag, composite true-position
 * checks are read and written through their lower-tier modifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class MaterialModifierWrapper : NonDimensionRefreshableGDTBase
    {
        /// <summary>
        /// Selects ModLowerTier instead of Mod for composite true-position checks, both when
        /// reading and in the set command.
        /// </summary>
        private readonly bool _usedForCompositeLowerTier;
        private ComboBoxSource<MaterialModifierWrapperObject> _gdtMatModOptions;
        private readonly List<MaterialModifierWrapperObject> _wrappedMatMods;

        public MaterialModifierWrapper(IFacade facade, Func<IList<GDTCheckToy>> getChecks, Action refreshParentAction, bool usedForCompositeLowerTier = false) 
            : base(refreshParentAction, facade, getChecks)
        {
            _usedForCompositeLowerTier = usedForCompositeLowerTier;
            _wrappedMatMods = DatumAndMaterialModifierGDTWrapper.GetMatModifiers();
        }

        /// <summary>
        /// Returns the enum's default value for null or for a check of neither type. If a check
        /// matches both patterns, the composite branch wins because it runs second.
        /// </summary>
        public static GDTMatMod GetMatModToy(GDTCheckToy checkToy, bool usedForLowerTier)
        {
            GDTMatMod matMod = default(GDTMatMod);
            if (checkToy is GDTCheckBasicTolWithMatModToy check)
            {
                matMod = check.Mod;
            }
            if (checkToy is GDTCheckCompositeTruePositionToy compositeCheck)
            {
                matMod = usedForLowerTier ? compositeCheck.ModLowerTier : compositeCheck.Mod;
            }

            return matMod;
        }

        public MaterialModifierWrapperObject MatModToy
        {
            get
            {
                var firstResult = GetMatModToy(CheckToys.FirstOrDefault(), _usedForCompositeLowerTier);
                var watermarkMatMod = _wrappedMatMods.FirstOrDefault(w => w.MatMod == null);
                // Example: modifiers MMC, MMC, LMC. The third differs from the first, so the
                // watermark entry with a null modifier is added to the options once and returned.
                if (CheckToys.Any(c => GetMatModToy(c, _usedForCompositeLowerTier) != firstResult))
                {
                    if (watermarkMatMod == null)
                    {
                        watermarkMatMod = new MaterialModifierWrapperObject(null);
                        _wrappedMatMods.Add(watermarkMatMod);
                    }

                    return watermarkMatMod;
                }

                // When all checks agree, the watermark is removed from the options and the
                // matching entry is returned, or null if none matches. With no checks, the
                // comparison uses the default value.
                if (watermarkMatMod != null)
                {
                    _wrappedMatMods.Remove(watermarkMatMod);
                }

                return _wrappedMatMods.FirstOrDefault(w => w.MatMod == firstResult);
            }
        }

        [Refreshable]
        public ComboBoxSource<MaterialModifierWrapperObject> GDTMatModOptions =>
        _gdtMatModOptions
        ?? (_gdtMatModOptions = new ComboBoxSource<MaterialModifierWrapperObject>(Facade,
            () => _wrappedMatMods,
            () => MatModToy,
            mod =>
                new SetGDTCheckMaterialModifierCommand(
                    Facade,
                    mod.MatMod.Value,
                    new List<GDTCheckToy>(CheckToys),
                    _usedForCompositeLowerTier))
        {
            // Shown only when at least one check exists and every check carries a material
            // modifier.
            VisibilityCheck = () => CheckToys.Any() &&
                CheckToys.All(c =>
                    c is GDTCheckBasicTolWithMatModToy ||
                    c is GDTCheckCompositeTruePositionToy)
        });
    }

    public class MaterialModifierWrapperObject : RefreshableVmBase
    {
        public MaterialModifierWrapperObject(GDTMatMod? matMod)
        {
            MatMod = matMod;
        }

        public GDTMatMod? MatMod { get; }

        /// <summary>
        /// A null modifier marks the mixed-values entry and shows the watermark character.
        /// </summary>
        public char GDTLabel => MatMod != null ? GDTStringFormatHelper.GetMaterialModifierChar(MatMod.Value) : DisplayProperty.MultipleWatermarkChar;

        /// <summary>
        /// Any value other than None, LMC or MMC, including null, shows the multiple-values text.
        /// </summary>
        public string Name =>
            MatMod == GDTMatMod.None ? Strings.None_Regardless_of_Feature_Size :
            MatMod == GDTMatMod.LMC ? Strings.Least_Material_Condition :
            MatMod == GDTMatMod.MMC ? Strings.Maximum_Material_Condition :
            DisplayProperty.MultipleWatermark;
    }
}
