/*
 * Wraps one rich-text custom field for binding. It keeps a cached copy of the field's value,
 * writes edits back to the field and asks the facade to refresh a lazily built TextValue, which
 * re-reads the field and turns user edits into edit commands against the owning toy.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    public class BindableRtbCustomField : RefreshableVmBase
    {
        /// <summary>
        /// Cached copy of Field.Value. The setter compares against it, and the TextValue data
        /// source overwrites it on every read.
        /// </summary>
        private string _value;
        public IRtbCustomField Field { get; }
        private readonly IFacade _facade;
        private readonly DataFieldsToy _toy;

        public string Description { get; set; }

        public BindableRtbCustomField(IFacade facade, DataFieldsToy toy, IRtbCustomField field)
        {
            _facade = facade;
            _toy = toy;
            _value = field.Value;
            Field = field; //Don't need to serialize as this is rebuilt from the toy
            Description = field.Description;
        }

        public string Value
        {
            get => _value;
            set
            {
                // An unchanged assignment returns early, so neither the field write nor the
                // refresh request happens.
                if (value == _value) return;
                _value = value;
                Field.Value = value;
                // With no facade the field is still updated, but no refresh is requested.
                _facade?.RequestRefresh(TextValue);
            }
        }

        private TextValue _textValue;
        public TextValue TextValue
        {
            get
            {
                if (_textValue == null)
                {
                    // Built lazily once; the data source reads the field, keeping the cached value in
                    // step, and a user edit becomes an undoable edit command.
                    _textValue = new TextValue(() => _facade, () => Strings.Data_Field, DisplayPropertyTooltip.None, false);
                    _textValue.DataSource = () => _value = Field.Value;
                    _textValue.OnUserChanged = () => new EditDataFieldCommand(_facade, _toy, Field, _textValue.BuildingValue);
                }
                return _textValue;
            }
        }
    }
}
