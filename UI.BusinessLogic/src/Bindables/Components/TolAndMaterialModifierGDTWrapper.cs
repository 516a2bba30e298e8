/*
 * Backs the tolerance and zone editing of a GDT panel for one or more selected checks at once,
 * reading them through the base class's CheckToys. ZoneOptions rebuilds the shared _wrappedZones
 * list as the intersection of the zone types every check supports. It then reads SelectedZoneType,
 * which may add or drop a value-less "multiple" entry in that same list when the checks disagree.
 * ZoneSelector ties both to a SelectableValue and turns a user pick into a SetGDTZoneTypeCommand,
 * and Tolerance does the same for the tolerance value. The static helpers map each check type's
 * own zone enum to and from MergedZoneTypeForUi, and SetZoneType writes the result back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Core;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Commands.Base;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class TolAndMaterialModifierGDTWrapper : RefreshableGDTBase<GDTCheckBasicTolToy>
    {
        public TolAndMaterialModifierGDTWrapper (IFacade facade, Func<IList<GDTCheckToy>> getChecks, Action refreshParentAction) : base (refreshParentAction, facade, getChecks)
        {
        }

        /// <summary>
        /// Receives a delegate rather than a list, so it reads CheckToysBase again on each use.
        /// </summary>
        private MaterialModifierWrapper _materialModifierWrapper;
        [Refreshable]
        public MaterialModifierWrapper MaterialModifierWrapper => _materialModifierWrapper ?? (_materialModifierWrapper = new MaterialModifierWrapper(Facade, () => CheckToysBase, RefreshParent));

        /// <summary>
        /// Shared state: ZoneOptions replaces this list and SelectedZoneType adds or removes the
        /// multiple entry in it, so SelectedZoneType only finds real options after ZoneOptions has
        /// run.
        /// </summary>
        private GarsaliaThreadSafeList<ZoneTypeWrapperItem> _wrappedZones = new GarsaliaThreadSafeList<ZoneTypeWrapperItem>();
        public ZoneTypeWrapperItem SelectedZoneType
        {
            get
            {
                // With no checks, FirstOrDefault gives null and the zone type falls back to None.
                var result = GetZoneTypeForCheckToy(CheckToys.FirstOrDefault());
                // The multiple entry is the one with no zone value; it is added only when none is
                // found, so the list holds at most one.
                var multipleItem = _wrappedZones.FirstOrDefault(w => !w.MergedZoneTypeForUi.HasValue);
                // Example: a true-position check with a cylindrical zone and a straightness check
                // with a surface zone map to Cylindrical and Planar, so they differ and the
                // multiple entry is returned.
                if (CheckToys.Any(c => GetZoneTypeForCheckToy(c) != result))
                {
                    if (multipleItem == null)
                    {
                        multipleItem = new ZoneTypeWrapperItem(null);
                        _wrappedZones.Add(multipleItem);
                    }
                    return multipleItem;
                }
                else
                {
                    if (multipleItem != null)
                    {
                        // Once the checks agree again the entry is dropped, so the options stop
                        // offering a stale multiple choice.
                        _wrappedZones.Remove(multipleItem);
                    }
                    // Returns null if the common zone type is not among the current options, for
                    // example None after intersection.
                    return _wrappedZones.FirstOrDefault(w => w.MergedZoneTypeForUi == result);
                }
            }
        }
        
        public GarsaliaThreadSafeList<ZoneTypeWrapperItem> ZoneOptions
        {
            get
            {
                _wrappedZones = new GarsaliaThreadSafeList<ZoneTypeWrapperItem>();
                // None is added only as a guard marker; it is replaced below by the intersection of
                // the checks' zone lists.
                if (CheckToys.Any(c => GetZoneTypesForCheckToy(c).Any()))
                    _wrappedZones.Add(new ZoneTypeWrapperItem(MergedZoneTypeForUi.None));
                else
                    return _wrappedZones;

                // Every check yields at least one entry, None by default, so the guard above
                // returns early only when there are no checks. Example: true position offers
                // Cylindrical, Spherical and Planar, straightness offers Cylindrical and Planar,
                // and the result is Cylindrical and Planar in the first check's order.
                var resultZones = GetZoneTypesForCheckToy(CheckToys.FirstOrDefault()).ToList();
                // Iterates over a copy because items are removed from resultZones inside the loop;
                // Contains and Remove match items by zone value through
                // ZoneTypeWrapperItem.Equals.
                foreach (var zoneType in resultZones.ToList())
                {
                    // A true-position check combined with a check that offers only None leaves the
                    // intersection empty.
                    if (!CheckToys.Skip(1).All(c => GetZoneTypesForCheckToy(c).Contains(zoneType)))
                        resultZones.Remove(zoneType);
                }
                _wrappedZones = new GarsaliaThreadSafeList<ZoneTypeWrapperItem>(resultZones);
                // Read only after the list is rebuilt, because this getter looks up, and may add,
                // the multiple entry in _wrappedZones.
                var zoneSelector = SelectedZoneType;
                // When no option matches the common zone type, or the checks disagree, one
                // multiple entry is made sure to be present among the options.
                if (zoneSelector == null || !zoneSelector.MergedZoneTypeForUi.HasValue)
                    if (!_wrappedZones.Any(w => !w.MergedZoneTypeForUi.HasValue))
                        _wrappedZones.Add(new ZoneTypeWrapperItem(null));

                return _wrappedZones;
            }
        }

        private SelectableValue<ZoneTypeWrapperItem> _zoneSelector;
        [Refreshable]
        public SelectableValue<ZoneTypeWrapperItem> ZoneSelector
        {
            get
            {
                // Built once; its delegates read ZoneOptions and SelectedZoneType again each time
                // they run. Items match by zone value, so two multiple entries (both null) match
                // each other, while a null item never matches.
                if (_zoneSelector == null)
                {
                    _zoneSelector = new SelectableValue<ZoneTypeWrapperItem>(true, () => ZoneOptions,
                        () => SelectedZoneType, () => Strings.Zone_Type, DisplayPropertyTooltip.None, null, null,
                        (item, wrapperItem) => item != null && wrapperItem != null && item.MergedZoneTypeForUi == wrapperItem.MergedZoneTypeForUi);
                    // The "multiple" entry has no value, so selecting it builds no command.
                    _zoneSelector.OnUserChanged = () => _zoneSelector.CurrentSelection?.MergedZoneTypeForUi is MergedZoneTypeForUi zone
                        ? new SetGDTZoneTypeCommand(Facade, CheckToysBase, zone)
                        : null;
                    // Gives null for the multiple entry, whereas ZoneTypeWrapperItem.Name falls
                    // back to the watermark.
                    _zoneSelector.NamerFunc = type => type.MergedZoneTypeForUi?.GetLocalizationKey().Translate();
                    // With no checks, All is true, so visibility then depends on IsVisible alone.
                    _zoneSelector.VisibilityCheck = () => IsVisible && CheckToys.All(c => c.HasZoneType);
                }
                return _zoneSelector;
            }
        }

        private LengthValue _tolerance;
        [Refreshable]
        public LengthValue Tolerance
        {
            get
            {
                if (_tolerance == null)
                {
                    _tolerance = new SimplifiedMultiLengthValue(()=>Facade, () => Strings.Tolerance);
                    // Each read collects the current tolerance of every check, null for a null
                    // check, and passes these values together with this LengthValue to the base
                    // helper.
                    _tolerance.DataSource = () => GetDataSourceAndCheckDiffValues(CheckToys.Select(c => c?.Tolerance), _tolerance);
                    // A single SetGDTToleranceCommand applies the new value to every check in
                    // CheckToys.
                    _tolerance.CommandWhenChanged = val => new SetGDTToleranceCommand(Facade, CheckToys, val);
                    _tolerance.VisibilityCheck = () => IsVisible;
                }
                return _tolerance;
            }
        }

        /// <summary>
        /// Lists the zone types a single check supports; any check type not matched below offers
        /// only None.
        /// </summary>
        private List<ZoneTypeWrapperItem> GetZoneTypesForCheckToy(GDTCheckToy checkToy)
        {
            // Starting from None means a check with no zone choice still yields a one-item list,
            // which the guard and the intersection in ZoneOptions rely on.
            var result = new List<ZoneTypeWrapperItem> { new ZoneTypeWrapperItem (MergedZoneTypeForUi.None) };
            // Each test below replaces the whole list, so the last matching type decides the
            // result.
            if (checkToy is GDTCheckTruePositionToy || checkToy is GDTCheckCompositeTruePositionToy)
                result = new List<ZoneTypeWrapperItem>
                {
                    new ZoneTypeWrapperItem (MergedZoneTypeForUi.Cylindrical),
                    new ZoneTypeWrapperItem (MergedZoneTypeForUi.Spherical),
                    new ZoneTypeWrapperItem (MergedZoneTypeForUi.Planar)
                };

            if (checkToy is GDTCheckStraightnessToy)
                result = new List<ZoneTypeWrapperItem>
                {
                    new ZoneTypeWrapperItem (MergedZoneTypeForUi.Cylindrical),
                    new ZoneTypeWrapperItem (MergedZoneTypeForUi.Planar)
                };
            if (checkToy is GDTCheckOrientationToy)
                result = new List<ZoneTypeWrapperItem>
                {
                    new ZoneTypeWrapperItem (MergedZoneTypeForUi.Planar),
                    new ZoneTypeWrapperItem (MergedZoneTypeForUi.Cylindrical),
                };
            return result;
        }

        /// <summary>
        /// Maps a check's own zone enum to the shared UI enum; checks without a zone type report
        /// None.
        /// </summary>
        public static MergedZoneTypeForUi GetZoneTypeForCheckToy(GDTCheckToy checkToy)
        {
            var zoneType = MergedZoneTypeForUi.None;
            if (checkToy is GDTCheckTruePositionToy truePositionToy)
                zoneType = MergeZoneEnum(truePositionToy.ZoneType);
            // Composite true position stores the same enum as true position, so both use the same
            // MergeZoneEnum overload and, in SetZoneType, the same converter.
            if (checkToy is GDTCheckCompositeTruePositionToy compoitte)
                zoneType = MergeZoneEnum(compoitte.ZoneType);
            if (checkToy is GDTCheckStraightnessToy straightnessToy)
                zoneType = MergeZoneEnum(straightnessToy.ZoneType);
            if (checkToy is GDTCheckOrientationToy orientationToy)
                zoneType = MergeZoneEnum(orientationToy.ZoneType);
            return zoneType;
        }
        /// <summary>
        /// Each position zone shows under the UI type of the same name.
        /// </summary>
        public static MergedZoneTypeForUi MergeZoneEnum(GDTTruePositionZoneType truePositionZoneType)
        {
            // Any zone value not listed below maps to None.
            var result = MergedZoneTypeForUi.None;
            switch (truePositionZoneType)
            {
                case GDTTruePositionZoneType.Cylindrical:
                    result = MergedZoneTypeForUi.Cylindrical;
                    break;
                case GDTTruePositionZoneType.Planar:
                    result = MergedZoneTypeForUi.Planar;
                    break;
                case GDTTruePositionZoneType.Spherical:
                    result = MergedZoneTypeForUi.Spherical;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Inverse of the mapping above; any other value, None included, becomes Cylindrical.
        /// </summary>
        public static GDTTruePositionZoneType ConvertTruePositionZoneType(MergedZoneTypeForUi mergedZoneType)
        {
            switch (mergedZoneType)
            {
                case MergedZoneTypeForUi.Cylindrical:
                    return GDTTruePositionZoneType.Cylindrical;
                case MergedZoneTypeForUi.Spherical:
                    return GDTTruePositionZoneType.Spherical;
                case MergedZoneTypeForUi.Planar:
                    return GDTTruePositionZoneType.Planar;
                default:
                    return GDTTruePositionZoneType.Cylindrical;
            }
        }

        private static MergedZoneTypeForUi MergeZoneEnum(GDTStraightnessZoneType straightnessZoneType)
        {
            var result = MergedZoneTypeForUi.None;
            switch (straightnessZoneType)
            {
                case GDTStraightnessZoneType.Cylindrical:
                    result = MergedZoneTypeForUi.Cylindrical;
                    break;
                // A surface straightness zone shows as Planar in the UI, and
                // ConvertStraightnessZoneType maps Planar back to Surface.
                case GDTStraightnessZoneType.Surface:
                    result = MergedZoneTypeForUi.Planar;
                    break;
            }
            return result;
        }        
        /// <summary>
        /// Any value other than Planar, None included, becomes Cylindrical.
        /// </summary>
        public static GDTStraightnessZoneType ConvertStraightnessZoneType(MergedZoneTypeForUi mergedZoneType)
        {
            switch (mergedZoneType)
            {
                case MergedZoneTypeForUi.Cylindrical:
                    return GDTStraightnessZoneType.Cylindrical;
                case MergedZoneTypeForUi.Planar:
                    return GDTStraightnessZoneType.Surface;
                default:
                    return GDTStraightnessZoneType.Cylindrical;
            }
        }
        private static MergedZoneTypeForUi MergeZoneEnum(GDTOrientationZoneType orientationZoneType)
        {
            // Any value other than Planar or Cylindrical maps to None.
            var result = MergedZoneTypeForUi.None;
            switch (orientationZoneType)
            {
                case GDTOrientationZoneType.Planar:
                    result = MergedZoneTypeForUi.Planar;
                    break;
                case GDTOrientationZoneType.Cylindrical:
                    result = MergedZoneTypeForUi.Cylindrical;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Any value other than Planar, None included, becomes Cylindrical.
        /// </summary>
        public static GDTOrientationZoneType ConvertOrientationZoneType (MergedZoneTypeForUi mergedZoneType)
        {
            switch (mergedZoneType)
            {
                case MergedZoneTypeForUi.Planar:
                    return GDTOrientationZoneType.Planar;
                case MergedZoneTypeForUi.Cylindrical:
                    return GDTOrientationZoneType.Cylindrical;
                default:
                    return GDTOrientationZoneType.Cylindrical;
            }
        }
        /// <summary>
        /// Writes a UI zone value into the enum that the given check type uses. Example: Planar on
        /// a straightness check stores Surface, which GetZoneTypeForCheckToy reads back as Planar.
        /// </summary>
        public static void SetZoneType(GDTCheckToy checkToy, MergedZoneTypeForUi zoneType)
        {
            switch(checkToy)
            {
                case GDTCheckTruePositionToy truePositionToy:
                    var truePositionZoneType = ConvertTruePositionZoneType(zoneType);
                    truePositionToy.ZoneType = truePositionZoneType;
                    break;
                case GDTCheckCompositeTruePositionToy compositeToy:
                    var compositeTruePositionZoneType = ConvertTruePositionZoneType(zoneType);
                    compositeToy.ZoneType = compositeTruePositionZoneType;
                    break;
                case GDTCheckStraightnessToy straightnessToy:
                    var compositeStraightNessZoneType = ConvertStraightnessZoneType(zoneType);
                    straightnessToy.ZoneType = compositeStraightNessZoneType;
                    break;
                case GDTCheckOrientationToy orientationToy:
                    var compositeOrientationZoneType = ConvertOrientationZoneType(zoneType);
                    orientationToy.ZoneType = compositeOrientationZoneType;
                    break;
                // Any other check type, and a null check, ends here and throws, so only the four
                // check types above may be passed.
                default:
                    throw new ArgumentOutOfRangeException ("GDTCheck does not have Zone option!!");
            }
        }
    }

    /// <summary>
    /// One entry in the zone list: either a zone value, or null for the entry that stands for
    /// differing values across the checks.
    /// </summary>
    public class ZoneTypeWrapperItem : RefreshableVmBase
    {
        public MergedZoneTypeForUi? MergedZoneTypeForUi { get; }
        /// <summary>
        /// Falls back to the multiple watermark when the entry has no zone value.
        /// </summary>
        public string Name => MergedZoneTypeForUi?.GetLocalizationKey().Translate() ?? DisplayProperty.MultipleWatermark;
        public char GDTLabel
        {
            get
            {
                if (MergedZoneTypeForUi.HasValue) return GDTStringFormatHelper.GetZoneTypeFromMergedZone(MergedZoneTypeForUi.Value);
                return DisplayProperty.MultipleWatermarkChar;
            }
        }

        public ZoneTypeWrapperItem(MergedZoneTypeForUi? mergedZoneTypeForUi)
        {
            MergedZoneTypeForUi = mergedZoneTypeForUi;
        }

        /// <summary>
        /// Returns the one-character GDT label, not the localized Name.
        /// </summary>
        public override string ToString()
        {
            return GDTLabel.ToString();
        }

        /// <summary>
        /// Value equality lets separately created items match, which the lookups in
        /// SelectedZoneType and the Contains call in ZoneOptions rely on.
        /// </summary>
        public bool Equals(ZoneTypeWrapperItem other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(other, this))
                return true;

            return MergedZoneTypeForUi == other.MergedZoneTypeForUi;
        }

        /// <summary>
        /// Sealed and delegating to the typed Equals, so subclasses cannot change how items
        /// compare.
        /// </summary>
        public sealed override bool Equals (object obj)
        {
            var other = obj as ZoneTypeWrapperItem;
            if (other == null)
                return false;
            return other.Equals(this);
        }

        /// <summary>
        /// The hash follows the zone value, consistent with Equals; the null multiple entry hashes
        /// to 0.
        /// </summary>
        public override int GetHashCode () { return MergedZoneTypeForUi.GetHashCode (); }
    }
}
