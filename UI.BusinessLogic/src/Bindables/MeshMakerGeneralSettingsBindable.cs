/*
 * Exposes three MeshMaker general settings as display values for a settings panel: maximum
 * triangle size, smallest hole diameter and the finalize flag. Each getter builds its value object
 * on first read, caches it in a field and returns that same instance afterwards. Reads go through
 * a DataSource delegate that looks up _meshMaker.Settings.GeneralSettings at call time. A replaced
 * settings object is therefore seen without rebuilding the value. Changes come back as a command
 * built from the new value, with GeneralSettings as the target and the MeshMaker passed alongside.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    /// <summary>
    /// Settings panel for a MeshMaker's general settings; every edit runs as a
    /// SetPropertyOrFieldCommand on the GeneralSettings object instead of assigning the value
    /// directly.
    /// </summary>
    internal class MeshMakerGeneralSettingsBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;
        /// <summary>
        /// All DataSource and command delegates start from this field, and Settings.GeneralSettings
        /// is dereferenced on every evaluation rather than captured once.
        /// </summary>
        private readonly MeshMaker _meshMaker;
        private LengthValue _maxTriangleSize;
        private LengthValue _smallestHoleDiameterDisplay;
        private BoolValue _finalizeDisplay;

        public MeshMakerGeneralSettingsBindable(
            IFacade facade,
            MeshMaker meshMaker)
        {
            _facade = facade;
            _meshMaker = meshMaker;
        }

        /// <summary>
        /// Orders 6, 7 and 8 fix where these three rows appear in the settings group.
        /// </summary>
        [Property(Group.Settings, true, 6, PropertyTemplate.TextEntryLabelLeft, CompositeGroup.None)]
        public LengthValue MaxTriangleSize
        {
            get
            {
                if (_maxTriangleSize == null)
                {
                    // Both length values are built with isReadOnly set. The command names its
                    // member through nameof, so the string stays in step with
                    // MeshMakerGeneralSettings if that member is renamed. MinValue 0.000001 keeps
                    // the triangle size strictly positive: an entry of 0 is below the bound, while
                    // 0.000001 meets it.
                    _maxTriangleSize = new LengthValue(
                        () =>_facade,
                        () => Strings.Max_Triangle_Size,
                    isReadOnly: true)
                    {
                        DataSource = () => _meshMaker.Settings.GeneralSettings.MaxTriangleSize,
                        CommandWhenChanged = (value) => new SetPropertyOrFieldCommand(_facade, _meshMaker.Settings.GeneralSettings.Yield(), nameof(MeshMakerGeneralSettings.MaxTriangleSize), value, _meshMaker.Yield()),
                        MinValue = 0.000001
                    };
                }

                return _maxTriangleSize;
            }
        }
        [Property(Group.Settings, true, 7, PropertyTemplate.TextEntryLabelLeft, CompositeGroup.None)]
        public LengthValue SmallestHoleDiameterDisplay
        {
            get
            {
                if (_smallestHoleDiameterDisplay == null)
                {
                    // Unlike the triangle size, the lower bound here is 0, so a zero diameter is
                    // within range.
                    _smallestHoleDiameterDisplay = new LengthValue(
                        () => _facade,
                        () => Strings.SmallestHoleDiameter,
                    isReadOnly: true)
                    {
                        DataSource = () => _meshMaker.Settings.GeneralSettings.SmallestHoleDiameter,
                        CommandWhenChanged = (value) => new SetPropertyOrFieldCommand(_facade, _meshMaker.Settings.GeneralSettings.Yield(), nameof(MeshMakerGeneralSettings.SmallestHoleDiameter), value, _meshMaker.Yield()),
                        MinValue = 0
                    };
                }

                return _smallestHoleDiameterDisplay;
            }
        }

        [Property(Group.Settings, true, 8, PropertyTemplate.BoolEntryLabelLeft, CompositeGroup.None)]
        public BoolValue FinalizeDisplay
        {
            get
            {
                if (_finalizeDisplay == null)
                {
                    // No unit or range applies here; the flag goes straight to
                    // GeneralSettings.Finalize through the same command path as the length values.
                    _finalizeDisplay = new BoolValue(
                        () => Strings.Finalize)
                    {
                        DataSource = () => _meshMaker.Settings.GeneralSettings.Finalize,
                        CommandWhenChanged = (value) => new SetPropertyOrFieldCommand(_facade, _meshMaker.Settings.GeneralSettings.Yield(), nameof(MeshMakerGeneralSettings.Finalize), value,_meshMaker.Yield())
                    };
                }

                return _finalizeDisplay;
            }
        }
    }
}
