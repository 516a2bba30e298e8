/*
 * Backs a dialog for defining a new custom text field from a description and an optional value.
 * The description becomes a key by removing its spaces, and that key is checked against built-in
 * and already registered fields. On save the field is registered, added through a data-field
 * command, and the window is closed. The Description editor's validation writes the key that both
 * Valid and SaveField later read, so validation has to run before a save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using UI.Localization;
using LocalizedStrings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{ 
    public class AddCustomFieldViewModel : ViewBoss
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Resolved once from the container when the type is first used, and shared by every
        /// instance.
        /// </summary>
        private static readonly IGarsaliaRichTextBoxHelper RtbHelper = IoC.Current.Container.GetInstance<IGarsaliaRichTextBoxHelper>();
        /// <summary>
        /// Starts with the built-in keys, and the constructor appends the keys of registered custom
        /// fields. The lookup in ValidChange uses case-sensitive string equality, so "page" would
        /// not clash with "Page".
        /// </summary>
        private readonly List<string> _existingKeys = new List<string> { "Page", "PageTotal",
                                                                         "Date", "Time",
                                                                         "Username",
                                                                         "LengthUnits", "AngleUnits"
                                                                        };
        private readonly List<string> _existingDescriptions = new List<string> { LocalizedStrings.Page_Number, LocalizedStrings.Page_Total,
                                                                                 LocalizedStrings.Date, LocalizedStrings.Time,
                                                                                 LocalizedStrings.User_Name,
                                                                                 LocalizedStrings.Length_Units, LocalizedStrings.Angle_Units
                                                                                };

        public AddCustomFieldViewModel(IFacade facade, IGarsaliaWindow parentWindow = null) : base(new WindowParameters(null, true, parentWindow, true, true))
        {
            _facade = facade;
            _existingKeys.AddRange(RtbHelper.GetAllCustomFields(facade).Select(f => f.FieldTypeName));
            _existingDescriptions.AddRange(RtbHelper.GetAllCustomFields(facade).Select(f => f.Description));
        }

        public bool Valid => !string.IsNullOrWhiteSpace(_key) && !Description.DisplayValueIsInvalid;

        private string _descriptionString;
        private TextValue _description;

        public TextValue Description
        {
            get
            {
                return _description ?? (_description = new TextValue(() => _facade, () => LocalizedStrings.Description, DisplayPropertyTooltip.None, false)
                {
                    DataSource = () => _descriptionString,
                    ValidChange = input =>
                    {
                        // Only spaces are removed, so "Part Number" becomes the key "PartNumber".
                        // The key is matched against existing keys, while the raw input is matched
                        // against existing descriptions. A blank key gets the please-enter message
                        // and a clash gets the invalid message.
                        _key = input.Replace(" ", "");
                        if (string.IsNullOrWhiteSpace(_key) || _existingKeys.Contains(_key) || _existingDescriptions.Contains(input))
                        {
                            return string.IsNullOrWhiteSpace(_key) ? LocalizedStrings.PleaseEnterDescription : LocalizedStrings.InvalidDescription;
                        }
                        return null;
                    },
                    OnUserChanged = () =>
                    {
                        // Copies the accepted text so that SaveField and DataSource see it, then
                        // notifies Valid, because Valid depends on the key written during
                        // validation.
                        _descriptionString = _description.BuildingValue;
                        RaisePropertyChanged("Valid");
                        return null;
                    }
                });
            }
        }

        private string _valueString;
        private TextValue _value;
        public TextValue Value
        {
            get
            {
                return _value ?? (_value = new TextValue(() => _facade, () => LocalizedStrings.Value, DisplayPropertyTooltip.None, false)
                {
                    DataSource = () => _valueString,
                    OnUserChanged = () =>
                    {
                        _valueString = _value.BuildingValue;
                        return null;
                    }
                });
            }
        }

        private string _key;
        public IRtbCustomField NewField;
        public ICommand SaveField => new AsyncDelegateCommand(async _ =>
        {
            if (Description.DisplayValueIsInvalid) return;
            // A missing value falls back to the localized Undefined text, so the field is never
            // registered with a null value.
            NewField = RtbHelper.WrapAndRegisterCustomField(_key, _descriptionString, _valueString ?? LocalizedStrings.Undefined);
            var command = new AddDataFieldCommand(_facade, NewField, true);
            await command.Run();
            ForceClose();
        });

        public override string Title => LocalizedStrings.Add_New_Field;
    }
}
