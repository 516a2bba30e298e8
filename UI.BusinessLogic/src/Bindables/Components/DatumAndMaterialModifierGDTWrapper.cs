/*
 * Builds the view model for one datum slot of a GD&T check editor: primary, secondary or tertiary,
 * as fixed by DatumOrder. It offers two datum combo boxes and a material modifier combo box. The
 * option lists are built once in the constructor. They hold every labelled GeometryConstruction
 * under the building root, minus the constructions the edited checks sit under, plus a none entry.
 * Each combo reads its current value through a getter that asks CheckToys, and these getters also
 * add or remove a multiple-values placeholder in that combo's list. Choosing an option builds an
 * AddGDTDatumCommand or SetDatumsMaterialModifierCommand aimed at the PrescribedChild for
 * DatumOrder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Core;
using GARSALIA.GDT;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Bindables.Components
{
    public class DatumAndMaterialModifierGDTWrapper : NonDimensionRefreshableGDTBase
    {

        /// <summary>
        /// One material modifier wrapper per GDTMatMod value except NoChange; MatModToy may append
        /// a null-valued none entry or remove it again.
        /// </summary>
        private readonly List<MaterialModifierWrapperObject> _wrappedMatMods;
        /// <summary>
        /// Created on first read of GDTMatModOptions and reused afterwards.
        /// </summary>
        private ComboBoxSource<MaterialModifierWrapperObject> _gdtMatModOptions;
        private ComboBoxSource<DatumWrapperObject> _primarySelection;
        /// <summary>
        /// Each combo has its own list, so adding or removing a multiple-values placeholder in one
        /// list leaves the other list untouched.
        /// </summary>
        private readonly List<DatumWrapperObject> _primaryWrappedDatums;
        private ComboBoxSource<DatumWrapperObject> _secondarySelection;
        private readonly List<DatumWrapperObject> _secondaryWrappedDatums;

        public DatumAndMaterialModifierGDTWrapper(IFacade facade, Func<IList<GDTCheckToy>> checkToys, GDTDatumOrder datumOrder, Action refreshParentAction)
            : base(refreshParentAction, facade, checkToys)
        {
            
            // GetDatumWrappers is read only here, so both option lists are fixed when the wrapper
            // is constructed.
            var availableDatums = GetDatumWrappers.ToList();
            _primaryWrappedDatums = availableDatums.MakeCopy();
            _secondaryWrappedDatums = availableDatums.MakeCopy();
            
            _wrappedMatMods = GetMatModifiers();
            DatumOrder = datumOrder;
        }

        public GDTDatumOrder DatumOrder { get; }
        /// <summary>
        /// Maps DatumOrder to the PrescribedChild that the datum and modifier commands target; any
        /// order other than the three real ones throws.
        /// </summary>
        private PrescribedChild GetPrescribedChild
        {
            get
            {
                if (DatumOrder == GDTDatumOrder.Primary)
                    return PrescribedChild.PrimaryDatumAndModifier;
                if (DatumOrder == GDTDatumOrder.Secondary)
                    return PrescribedChild.SecondaryDatumAndModifier;
                if (DatumOrder == GDTDatumOrder.Tertiary)
                    return PrescribedChild.TertiaryDatumAndModifier;
                throw new IndexOutOfRangeException("Should be either primary, secondary, or tertiary..");
            }
        }

        /// <summary>
        /// Reads the bucket for DatumOrder, not always the primary bucket, and matches its first
        /// geometry against the primary options. If CheckToys.Define yields null, a
        /// MultiDatumWrapperObject stands in; it is created and appended on first need. Once a real
        /// value comes back, the placeholder is removed, so the list holds at most one.
        /// </summary>
        public DatumWrapperObject SelectedPrimaryDatum
        {
            get 
            {
                //Get construction associated with this check
                var datum = CheckToys.Define(checkToy =>
                {
                    var primaryDatumsFromBucket = checkToy.GetGeometriesInBucketRemovingChildrenInAncestorList(DatumOrder);
                    if(primaryDatumsFromBucket != null && primaryDatumsFromBucket.Any())
                        return _primaryWrappedDatums.FirstOrDefault(wrappedDatum => wrappedDatum.GeometryConstruction == primaryDatumsFromBucket.First());

                    //The primary datum will be the first view model
                    return _primaryWrappedDatums.First(wrappedDatum=> wrappedDatum.GeometryConstruction == null);
                },false);
                
                
                var primaryMultiWrap = _primaryWrappedDatums.FirstOrDefault(w => w is MultiDatumWrapperObject);
                //process datum view model state
                if (datum == null)
                {
                    datum = primaryMultiWrap;
                    //If both the construction and multiwrap are null, make the MultiWrap.
                    if (datum == null)
                    {
                        var multiDatum = new MultiDatumWrapperObject();
                        _primaryWrappedDatums.Add(multiDatum);
                        datum = multiDatum;
                    }
                }
                else
                {
                    if (primaryMultiWrap != null)
                        _primaryWrappedDatums.Remove(primaryMultiWrap);
                }
                return datum;
            }
        }

        /// <summary>
        /// Same pattern as SelectedPrimaryDatum, but it takes the second geometry of the DatumOrder
        /// bucket. For example, bucket [A, B] selects B's wrapper, while bucket [A] or an empty
        /// bucket selects the option with no construction.
        /// </summary>
        public DatumWrapperObject SelectedSecondaryDatum
        {
            get
            {
                //Get construction associated with this check
                var datum = CheckToys.Define(checkToy =>
                {
                    var allDatumsFromBucket = checkToy.GetGeometriesInBucketRemovingChildrenInAncestorList(DatumOrder);
                    if (allDatumsFromBucket != null && allDatumsFromBucket.Any() && allDatumsFromBucket.Count >= 2)
                    {
                        //The secondary datum will be the second construction
                        var GeometryConstruction = allDatumsFromBucket[1];
                        return _secondaryWrappedDatums.FirstOrDefault(wrappedDatum => wrappedDatum.GeometryConstruction == GeometryConstruction);
                    }
                    //The secondary datum will be the first view model
                    return _secondaryWrappedDatums.First(wrappedDatum => wrappedDatum.GeometryConstruction == null);
                }, false);


                var secondaryMultiWrap = _secondaryWrappedDatums.FirstOrDefault(w => w is MultiDatumWrapperObject);
                //process datum view model state
                if (datum == null)
                {
                    datum = secondaryMultiWrap;
                    //If both the construction and multiwrap are null, make the MultiWrap.
                    if (datum == null)
                    {
                        var multiDatum = new MultiDatumWrapperObject();
                        _secondaryWrappedDatums.Add(multiDatum);
                        datum = multiDatum;
                    }
                }
                else
                {
                    if (secondaryMultiWrap != null)
                        _secondaryWrappedDatums.Remove(secondaryMultiWrap);
                }
                return datum;
            }
        }

        /// <summary>
        /// Cached after the first read; the instance holds lambdas over the live list and getters
        /// rather than copies of their values.
        /// </summary>
        [Refreshable]
        public ComboBoxSource<DatumWrapperObject> PrimaryDatumSelection { 
            get
            {
                return _primarySelection ?? (_primarySelection = new ComboBoxSource<DatumWrapperObject>(
                           Facade,
                           options: () => _primaryWrappedDatums,
                           selected: () => SelectedPrimaryDatum,
                           selectionChanged: o => new AddGDTDatumCommand(Facade, o.GeometryConstruction, SelectedSecondaryDatum.GeometryConstruction, GetPrescribedChild, CheckToys))
                 {
                     EnabledCheck = () =>
                     {
                         // A secondary slot is enabled only when every check already has a primary
                         // datum, and a tertiary slot only when every check has a secondary; any
                         // other order throws.
                         if (DatumOrder == GDTDatumOrder.Primary)
                             return true;
                         if (DatumOrder == GDTDatumOrder.Secondary)
                             return CheckToys.All(c => c.GetGeometriesInBucketRemovingChildrenInAncestorList(GDTDatumOrder.Primary) != null && c.GetGeometriesInBucketRemovingChildrenInAncestorList(GDTDatumOrder.Primary).Any());
                         if (DatumOrder == GDTDatumOrder.Tertiary)
                             return CheckToys.All(c => c.GetGeometriesInBucketRemovingChildrenInAncestorList(GDTDatumOrder.Secondary) != null && c.GetGeometriesInBucketRemovingChildrenInAncestorList(GDTDatumOrder.Secondary).Any());
                         throw new InvalidOperationException($"DatumOrder is {DatumOrder}!!");
                     }
                 });
            }
        }

        [Refreshable]
        public ComboBoxSource<DatumWrapperObject> SecondaryDatumSelection {
            get
            {
                return _secondarySelection ?? (_secondarySelection = new ComboBoxSource<DatumWrapperObject>(
                           Facade,
                           options: () => _secondaryWrappedDatums,
                           selected: () => SelectedSecondaryDatum,
                           selectionChanged: o => new AddGDTDatumCommand(Facade, SelectedPrimaryDatum.GeometryConstruction, o.GeometryConstruction, GetPrescribedChild, CheckToys))
                 {
                     EnabledCheck = () => SelectedPrimaryDatum?.GeometryConstruction != null
                 });
            }
        }

        /// <summary>
        /// For each check, reads the material modifiers of the DatumOrder bucket, treating the
        /// check as a GeometryConstructionGDTCheck, and maps the first one to its wrapper. If
        /// CheckToys.Define yields null, a null-valued none wrapper is shown, appended on demand;
        /// once a real value is read, that wrapper is removed.
        /// </summary>
        private MaterialModifierWrapperObject MatModToy
        {
            get
            {
                var matMod = CheckToys.Define(checkToy =>
                {
                    //get all the material modifiers from the bucket.
                    var matMods = new List<GDTMatModToy>();
                    if (DatumOrder == GDTDatumOrder.Primary)
                        matMods = RemoveMaterialModifiersFromDatumBucketCommand.GetMaterialModifiersFromThing(((GeometryConstructionGDTCheck)checkToy).GetDatumBucketPrimary());
                    if (DatumOrder == GDTDatumOrder.Secondary)
                        matMods = RemoveMaterialModifiersFromDatumBucketCommand.GetMaterialModifiersFromThing(((GeometryConstructionGDTCheck)checkToy).GetDatumBucketSecondary());
                    if (DatumOrder == GDTDatumOrder.Tertiary)

                        matMods = RemoveMaterialModifiersFromDatumBucketCommand.GetMaterialModifiersFromThing(((GeometryConstructionGDTCheck)checkToy).GetDatumBucketTertiary());
                    var matModToy = matMods?.FirstOrDefault();
                    // With no modifier on the bucket this falls back to default(GDTMatMod), which
                    // only finds a wrapper if that value is in _wrappedMatMods.
                    var modifierSelected = matModToy?.Mod ?? default(GDTMatMod);
                    return _wrappedMatMods.FirstOrDefault(wrappedMatMod => wrappedMatMod.MatMod == modifierSelected);
                }, false);
                var noneMatMod = _wrappedMatMods.FirstOrDefault(w => !w.MatMod.HasValue);
                if (matMod == null)
                {
                    if (noneMatMod == null)
                    {
                        noneMatMod = new MaterialModifierWrapperObject(null);
                        _wrappedMatMods.Add(noneMatMod);
                    }

                    return noneMatMod;
                }

                if (noneMatMod != null)
                    _wrappedMatMods.Remove(noneMatMod);
                return matMod;
            }
        }

        [Refreshable]
        public ComboBoxSource<MaterialModifierWrapperObject> GDTMatModOptions
        {
            get
            {
                // Cached like the datum sources; a choice becomes a
                // SetDatumsMaterialModifierCommand for this slot's PrescribedChild.
                return _gdtMatModOptions ?? (_gdtMatModOptions = new ComboBoxSource<MaterialModifierWrapperObject>(
                           Facade,
                           options: () => _wrappedMatMods,
                           selected: () => MatModToy,
                           selectionChanged: mod => new SetDatumsMaterialModifierCommand(Facade, mod.MatMod.Value, GetPrescribedChild, CheckToys))
                 {
                     EnabledCheck = () => SelectedPrimaryDatum?.GeometryConstruction != null ||
                                          SelectedSecondaryDatum?.GeometryConstruction != null
                 });
            }
        }
        
        /// <summary>
        /// False for an empty check list; otherwise every check must pass
        /// GDTViewModel.GetCanCheckUseDatum.
        /// </summary>
        public bool CanCheckUseDatum => CheckToys.Any() && CheckToys.All(GDTViewModel.GetCanCheckUseDatum);

        /// <summary>
        /// Invalid gives no label; an order outside the enum throws.
        /// </summary>
        public string DatumLabel
        {
            get
            {
                switch (DatumOrder)
                {
                    case GDTDatumOrder.Invalid:
                        return null;
                    case GDTDatumOrder.Primary:
                        return Strings.Primary_Datum_s_;
                    case GDTDatumOrder.Secondary:
                        return Strings.Secondary_Datum_s_;
                    case GDTDatumOrder.Tertiary:
                        return Strings.Tertiary_Datum_s_;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// After the base refresh, raises change notifications for the two computed properties that
        /// carry no Refreshable attribute.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(CanCheckUseDatum));
            RaisePropertyChanged(nameof(DatumLabel));
        }

        /// <summary>
        /// Collects every GeometryConstruction under the building root. It skips the first
        /// GeometryConstruction on each edited check's path to the root and keeps the ones
        /// DatumWrapperFactory accepts. It then adds a none wrapper, so the fallback lookups in the
        /// Selected getters find an entry.
        /// </summary>
        private List<DatumWrapperObject> GetDatumWrappers
        {
            get
            {
                var availableDatums = new HashSet<DatumWrapperObject>();
                var datums = Facade.Building.Root.GetSpecificDescendentToys<GeometryConstruction>();
                // A check with no GeometryConstruction on its path contributes the default value
                // here.
                var descendantsOfGDTChecks = CheckToys.Select(c => c.GetFirstTypeInPathsToRoot<GeometryConstruction>()).ToList();
                foreach (var datum in datums)
                {
                    if (descendantsOfGDTChecks.Contains(datum))
                        continue;
                    var wrapperObject = DatumWrapperObject.DatumWrapperFactory(datum, availableDatums);
                    if (wrapperObject != null)
                        availableDatums.Add(wrapperObject);
                }
                //always have a none datum wrapper!
                availableDatums.Add(new NoneDatumWrapperObject()); 
                return availableDatums.ToList();
            }
        }


        /// <summary>
        /// Public and static; order follows Enum.GetValues, and NoChange is left out.
        /// </summary>
        public static List<MaterialModifierWrapperObject> GetMatModifiers()
        {
            return Enum.GetValues(typeof(GDTMatMod))
                .Cast<GDTMatMod>().Where(m => m != GDTMatMod.NoChange)
                .Select(matMod => new MaterialModifierWrapperObject(matMod)).ToList();
        }
    }
}
