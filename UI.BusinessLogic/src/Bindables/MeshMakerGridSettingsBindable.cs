/*
 * Presents a mesh maker's grid settings as four editable display values: automatic grid size, grid
 * size, smoothing and finalize. Each value is built on first read and then reused, reads its state
 * live from _meshMaker.Settings.GridSettings through DataSource, and on edit returns a command
 * built with _facade instead of writing the setting itself. The grid size field is enabled only
 * while automatic grid size is off.
 */
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.DisplayProperties;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class MeshMakerGridSettingsBindable : RefreshableVmBase
    {
        private IFacade _facade;
        private MeshMaker _meshMaker;
        /// <summary>
        /// These backing fields stay null until their property is first read, and the property then
        /// keeps that same instance.
        /// </summary>
        private BoolValue _autoGridSize;
        private LengthValue _gridSize;
        private BoolValue _smooth;
        private BoolValue _finalizeDisplay;

        public MeshMakerGridSettingsBindable(IFacade facade, MeshMaker meshMaker)
        {
            _facade = facade;
            _meshMaker = meshMaker;
        }

        /// <summary>
        /// This shares group, order 6 and the GridSize composite with GridSize, so both are placed
        /// together. Unlike the other three values, it changes through its own dedicated command,
        /// passing the mesh maker and the new value.
        /// </summary>
        [Property(Group.Settings, order: 6, Composite = CompositeGroup.GridSize)]
        public BoolValue AutoGridSize => _autoGridSize ??
                  (_autoGridSize = new BoolValue(() => Strings.Auto, tooltip: DisplayPropertyTooltip.None)
                    {
                        DataSource = () => _meshMaker.Settings.GridSettings.AutoGridSize,
                        CommandWhenChanged = (value) => new SetMeshMakerAutoGridSizeCommand(_facade, _meshMaker.Yield(), value)
                    });

        /// <summary>
        /// EnabledCheck reads AutoGridSize on every call, so the field is editable only while auto
        /// is false. The SetPropertyOrFieldCommand targets the grid settings member named by
        /// nameof, and passes the mesh maker as its last argument. MinValue is set to 0.000001.
        /// </summary>
        [Property(Group.Settings, order: 6, Composite = CompositeGroup.GridSize)]
        public LengthValue GridSize => _gridSize ??
            (_gridSize = new LengthValue(() => _facade, () => Strings.Grid_Size, tooltip: DisplayPropertyTooltip.None, isReadOnly: false)
            {
                EnabledCheck = () => !_meshMaker.Settings.GridSettings.AutoGridSize,
                DataSource = () => _meshMaker.Settings.GridSettings.GridSize,
                CommandWhenChanged = value => new SetPropertyOrFieldCommand(_facade, _meshMaker.Settings.GridSettings.Yield(), nameof(MeshMakerGridSettings.GridSize), value, _meshMaker.Yield()),
                MinValue = 0.000001
            });

        /// <summary>
        /// Edits the SmoothStripes member, though the property is named Smooth.
        /// </summary>
        [Property(Group.Settings, true, 6, "BoolEntryLabelLeft", compositeGroup: CompositeGroup.None)]
        public BoolValue Smooth => _smooth ??
            (_smooth = new BoolValue(() => Strings.Smooth_Data, tooltip: DisplayPropertyTooltip.None)
            {
                DataSource = () => _meshMaker.Settings.GridSettings.SmoothStripes,
                CommandWhenChanged = value => new SetPropertyOrFieldCommand(_facade, _meshMaker.Settings.GridSettings.Yield(), nameof(MeshMakerGridSettings.SmoothStripes), value, _meshMaker.Yield()),
            });

        /// <summary>
        /// Uses order 7, one after Smooth.
        /// </summary>
        [Property(Group.Settings, true, 7, "BoolEntryLabelLeft", compositeGroup: CompositeGroup.None)]
        public BoolValue FinalizeDisplay => _finalizeDisplay ??
            (_finalizeDisplay = new BoolValue(() => Strings.Finalize, tooltip: DisplayPropertyTooltip.None)
            {
                DataSource = () => _meshMaker.Settings.GridSettings.Finalize,
                CommandWhenChanged = value => new SetPropertyOrFieldCommand(_facade, _meshMaker.Settings.GridSettings.Yield(), nameof(MeshMakerGridSettings.Finalize), value, _meshMaker.Yield()),
            });
    }
}
