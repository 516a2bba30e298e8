/*
 * Builds the bindable values behind a composite tolerance check: a lower-tier tolerance, one flag
 * each for using primary, secondary and tertiary datums, and a material modifier wrapper. Each
 * value is created on first access and then cached. Each reads the checks exposed by the base
 * class and issues a command over them when the user changes it. The datum flags form a chain: a
 * lower tier is enabled only when every check already uses the tier above. The static
 * SetUseDatumForComposite applies the same chain to one check, so clearing a tier also clears the
 * tiers below it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class CheckCompositeGDTWrapper : RefreshableGDTBase<GDTCheckCompositeToy>
    {
        #region PrivateMembers

        /// <summary>
        /// These backing fields stay null until their property getter first runs. After that, every
        /// refresh returns the same instance.
        /// </summary>
        private LengthValue _toleranceLowerTier;
        private BoolValue _usePrimaryDatums;
        private BoolValue _useSecondaryDatums;
        private BoolValue _useTertiaryDatums;
        private MaterialModifierWrapper _materialModifierWrapper;

        #endregion

        #region Constructors

        public CheckCompositeGDTWrapper(
            IFacade facade,
            Func<IList<GDTCheckToy>> getChecks,
            Action refreshParent)
            : base(refreshParent, facade, getChecks)
        {
        }

        #endregion Constructors

        #region RefreshableProperties

        /// <summary>
        /// Gets or sets the tolerance for the composite Check.
        /// </summary>
        [Refreshable]
        public LengthValue ToleranceLowerTier
        {
            get
            {
                if (_toleranceLowerTier == null)
                {
                    // The data-source lambda refers to _toleranceLowerTier itself, which works
                    // because it only runs after this assignment has finished. A change builds one
                    // SetLowerTierToleranceCommand covering all CheckToys together.
                    _toleranceLowerTier = new SimplifiedMultiLengthValue(() => Facade, () => Strings.Tolerance_Lower_Tier) { DataSource = () => GetDataSourceAndCheckDiffValues(CheckToys.Select(c => c?.ToleranceLowerTier), _toleranceLowerTier), CommandWhenChanged = val => new SetLowerTierToleranceCommand(Facade, CheckToys, val), VisibilityCheck = () => IsVisible };
                }
                return _toleranceLowerTier;
            }
        }

        /// <summary>
        /// EnabledCheck reads the checks through _getChecks, and a single check whose primary
        /// bucket is null or empty disables the flag for every check. With no checks at all, All
        /// returns true, so the flag stays enabled.
        /// </summary>
        [Refreshable]
        public BoolValue UsePrimaryDatums => _usePrimaryDatums ?? (_usePrimaryDatums = new BoolValue(() => Strings.Use_Primary_Datums)
                                                {
                                                    DataSource = () => ClrExtensions.Define(CheckToys, c => c?.PrimaryDatums, false), EnabledCheck = () =>
                                                    {
                                                        // use lower tier datum is only allowed if all the geometries have at least one geometry in the lower tier
                                                        if (!_getChecks.Invoke().All(c => (c.GetGeometriesInBucketRemovingChildrenInAncestorList(GDTDatumOrder.Primary)?.Any() ?? false)))
                                                        {
                                                            return false;
                                                        }
                                                        return true;
                                                    },
                                                    CommandWhenChanged = val => new SetUseLowerTierDatumForCompositeChecksCommand(Facade, CheckToys, val, GDTDatumOrder.Primary),
                                                    VisibilityCheck = () => IsVisible
                                                });

        /// <summary>
        /// Enabling needs two things: geometry in every check's secondary bucket, and PrimaryDatums
        /// set on every check. For example, with two checks that both have secondary geometry but
        /// one has PrimaryDatums false, the flag is disabled.
        /// </summary>
        [Refreshable]
        public BoolValue UseSecondaryDatums => _useSecondaryDatums ?? (_useSecondaryDatums = new BoolValue(() => Strings.Use_Secondary_Datums)
                                                   {
                                                       DataSource = () => ClrExtensions.Define(CheckToys, c => c?.SecondaryDatums, false), EnabledCheck = () =>
                                                       {
                                                           //First check - use lower datum is only allowed if all the geometries have at least one geometry in the lower tier
                                                           if (!_getChecks.Invoke().All(c => (c.GetGeometriesInBucketRemovingChildrenInAncestorList(GDTDatumOrder.Secondary)?.Any() ?? false)))
                                                           {
                                                               return false;
                                                           }
                                                           //Can not use use SecondaryDatums unless all upper tier have it
                                                           return CheckToys.All(c => c?.PrimaryDatums ?? false);
                                                       },
                                                       CommandWhenChanged = val => new SetUseLowerTierDatumForCompositeChecksCommand(Facade, CheckToys, val, GDTDatumOrder.Secondary),
                                                       VisibilityCheck = () => IsVisible
                                                   });

        /// <summary>
        /// Works like UseSecondaryDatums one tier lower: the tertiary bucket must be non-empty for
        /// every check, and every check must already have SecondaryDatums set.
        /// </summary>
        [Refreshable]
        public BoolValue UseTertiaryDatums => _useTertiaryDatums ?? (_useTertiaryDatums = new BoolValue(() => Strings.Use_Tertiary_Datums)
                                                  {
                                                      DataSource = () => ClrExtensions.Define(CheckToys, c => c?.TertiaryDatums, false), EnabledCheck = () =>
                                                      {
                                                          //First check - use lower datum is only allowed if all the geometries have at least one geometry in the lower tier
                                                          if (!_getChecks.Invoke().All(c => (c.GetGeometriesInBucketRemovingChildrenInAncestorList(GDTDatumOrder.Tertiary)?.Any() ?? false)))
                                                          {
                                                              return false;
                                                          }
                                                          //Can not use use TertiaryDatums unless all upper tier have it
                                                          return CheckToys.All(c => c?.SecondaryDatums ?? false);
                                                      },
                                                      CommandWhenChanged = val => new SetUseLowerTierDatumForCompositeChecksCommand(Facade, CheckToys, val, GDTDatumOrder.Tertiary),
                                                      VisibilityCheck = () => IsVisible
                                                  });

        #endregion

        #region Methods

        /// <summary>
        /// Sets if a composite check will use primary/secondary/tertiary(datumOrder) datums, `for no datum resets higher datums to false`. 
        /// </summary>
        /// <param name="compositeCheck">Composite check</param>
        /// <param name="useDatum">True-use datum, false-set false to passed and remove set higher datum to false</param>
        /// <param name="datumOrder">Which datum to use</param>
        public static void SetUseDatumForComposite(GDTCheckCompositeToy compositeCheck, bool useDatum, GDTDatumOrder datumOrder)
        {
            // A null check is ignored, and no flags change.
            if (compositeCheck == null)
            {
                return;
            }

            // Turning a tier on touches only that tier. Turning it off also clears every lower
            // tier, so a lower tier is never left set while its upper tier is cleared.
            switch (datumOrder)
            {
                case GDTDatumOrder.Primary:
                    compositeCheck.PrimaryDatums = useDatum;
                    // The test reads the flag back after assigning it. For example, from
                    // Primary=Secondary=Tertiary=true, calling this with (false, Primary) leaves
                    // all three false.
                    if (!compositeCheck.PrimaryDatums)
                    {
                        compositeCheck.SecondaryDatums = false;
                        compositeCheck.TertiaryDatums = false;
                    }
                    break;
                case GDTDatumOrder.Secondary:
                    compositeCheck.SecondaryDatums = useDatum;
                    // Clearing secondary clears only tertiary; primary keeps its value.
                    if (!compositeCheck.SecondaryDatums)
                    {
                        compositeCheck.TertiaryDatums = false;
                    }
                    break;
                case GDTDatumOrder.Tertiary:
                    // Tertiary is the last tier, so only its own flag changes.
                    compositeCheck.TertiaryDatums = useDatum;
                    break;
                default:
                    // Any GDTDatumOrder value other than the three tiers throws.
                    throw new ArgumentOutOfRangeException("Values should be either 1, 2, or 3!!");
            }
        }

        #endregion Methods

        #region MaterialModifiers
        /// <summary>
        /// Created once and cached. It shares this wrapper's check delegate and parent refresh
        /// action, so both edit the same set of checks.
        /// </summary>
        [Refreshable]
        public MaterialModifierWrapper CompositeMaterialModifierWrapper => _materialModifierWrapper ?? (_materialModifierWrapper = new MaterialModifierWrapper(Facade, _getChecks, RefreshParent, true));
        #endregion
    }


}
