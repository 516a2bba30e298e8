/*
 * View model for a linear dimension toy: it extends the line view model with a label position
 * slider, a separate show-label switch and dimension-label size entries. The label position and
 * show-label flag are written by GetObjectData and read back by the serialization constructor,
 * which supplies defaults when a key is missing. UI edits go through SetViewModelPropertyCommand,
 * which names the private fields as strings, so renaming those fields would break the edits.
 * ShowDimensions and DrawDirectionDisplay return null instead of the base options.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Bindables;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    [Serializable]
    public class LinearDimensionToyViewModel : LineToyViewModel
    {
        #region SERIALIZATION
        protected LinearDimensionToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            #region Label Position
            // A stream without this key falls back to 0.5, the same value as the field
            // initializer.
            if (!info.GetValue("labelPosition", out _labelPositionValue)) {
                _labelPositionValue = .5;
            }
            #endregion
            // A missing key gives true, matching what the public constructor sets.
            if (!info.GetValue("UsingSpecialColor", out this._usingSpecialColor)) this._usingSpecialColor = true;
            if (!info.GetValue("ShowLabel", out _showLabel)) 
            { 
                _showLabel = true;
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base class writes its own keys, and this override adds only the label position
            // and show-label flag.
            base.GetObjectData(info, context);

            #region Label Position
            info.AddValue("labelPosition", _labelPositionValue);
            #endregion
            info.AddValue("ShowLabel", _showLabel);

        }
        #endregion

        public LinearDimensionToyViewModel(LinearDimensionToy toy, IFacade facade) : base(toy, facade)
        {
            _usingSpecialColor = true;
            // The toy is forced visible only when it is the computed nominal of the construction
            // that made it. A null construction compares as null, which is never equal to the toy,
            // so the visibility is left unchanged.
            var construction = toy.GetConstructionWhoMakesMe();
            if (construction?.GetComputedNominal() == toy)
            {
                VisibilityState = VisibilityState.Visible;
            }
        }
        
        #region Label Position

        private UnitlessIterator _labelPosition;
        private readonly double _labelPositionValue = .5;
        public UnitlessIterator LabelPosition
        {
            get
            {
                if (_labelPosition == null)
                {
                    // Built lazily on first access with an empty label. It reads the current field
                    // through DataSource each time rather than copying it.
                    UnitlessValue value = new UnitlessValue(() => Facade, () => "", DisplayPropertyTooltip.None, false);
                    value.DataSource = () => _labelPositionValue;
                    // The allowed range is -1 to 2, and the step size set below is 0.1, so one
                    // step from the default 0.5 gives 0.6 or 0.4.
                    value.MaxValue = 2;
                    value.MinValue = -1;
                    value.CommandWhenChanged = (double val) =>
                    {
                        // The command writes the new value into _labelPositionValue, looked up by
                        // name, on the view model of Toy.
                        return new SetViewModelPropertyCommand(Facade, this.GetPropOrField("_labelPositionValue"), Toy, (toyVm) => { return toyVm; }, val);
                    };
                    // After a change, only this toy's graphics are redrawn.
                    _labelPosition = new UnitlessIterator(Facade, value, val => Facade.GraphicsPaneMgr.UpdateGraphicsForObjects(this.Yield()));
                    _labelPosition.StepSizeFunction = (val) => .1;
                }
                return _labelPosition;
            }
        }
        #endregion


        #region Seperate Show-Label Option
        private bool _showLabel = true;
        private BoolValue _showLabelValue;
        public bool ShowLabel => _showLabel;
        [Mapping.Property(Mapping.Group.None, true, 16, Mapping.PropertyTemplate.BoolEntryLabelLeft, Mapping.CompositeGroup.None, false)]
        public BoolValue ShowLabelValue
        {
            get
            {
                if (_showLabelValue == null)
                {
                    _showLabelValue = new BoolValue(() => Strings.Show_Label, DisplayPropertyTooltip.None);
                    _showLabelValue.DataSource = () => _showLabel;
                    // Like the label position, a change is applied as a command that writes
                    // _showLabel by name.
                    _showLabelValue.CommandWhenChanged = (bool value) => new SetViewModelPropertyCommand(Facade, this.GetPropOrField("_showLabel"), Toy, (toyVm) => toyVm, value);
                }
                return _showLabelValue;
            }
        }
        #endregion

        #region Dimension Label
        [Mapping.Property(Mapping.Group.None, true, 50, null, Mapping.CompositeGroup.DimensionLabelSize, false)]
        public override LengthIterator DimensionLabelSizeValue => GetDimensionLabelSizeValue(() => _showLabel);

        [Mapping.Property(Mapping.Group.None, true, 50, null, Mapping.CompositeGroup.DimensionLabelSize, false)]
        public override BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();

        public override string IconResource => "LinearDimensionIcon";
        #endregion

        #region ShowDimensions
        public override BoolValue ShowDimensions => null;
        #endregion

        #region DrawDirectionDisplay
        public override BoolValue DrawDirectionDisplay => null;
        #endregion
    }
}
