/*
 * Backs a dialog that applies one rename format to a given list of items. BulkRenameInputInfo
 * parses the format text whenever it changes, and ValidRename reports whether parsing produced an
 * error. Apply runs BulkRenameCommand with the items and the current format, then closes the
 * window.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using LocalizedStrings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
    public class BulkRenameViewModel : ViewBoss
    {
        private readonly IFacade _facade;

        private List<Toy> ToysToRename { get; }

        public BulkRenameViewModel(IFacade facade, List<Toy> toysToRename) : base(new WindowParameters(null, true, null, true, true), null, true, true, true, false, facade)
        {
            ToysToRename = toysToRename;
            _facade = facade;
            // Assigning through the property runs ParseInfo, so ValidRename matches this starting
            // format before the user edits anything.
            RenameFormat = "Prefix{1}Suffix";
        }

        private string _renameFormat;
        public string RenameFormat
        {
            get { return _renameFormat; }
            set
            {
                if (value == _renameFormat) return;
                _renameFormat = value;
                ParseInfo();
            }
        }

        private TextValue _rename;
        private bool _validRename;

        [Refreshable]
        public Interfaces.Data.ITextValue Rename
        {
            get 
            {
                return _rename ?? (_rename = new TextValue(() => _facade, () => LocalizedStrings.Format_For_Rename, DisplayPropertyTooltip.None, false)
                {
                    DataSource = () => _renameFormat,
                    ValidChange = input =>
                    {
                        // A null error message means the text parsed; the same message is returned
                        // as the editor's validation error.
                        var errorMessage = BulkRenameInputInfo.ParseInput(input).ErrorMessage;
                        ValidRename = errorMessage == null;
                        return errorMessage;
                    },
                    OnUserChanged = () =>
                    {
                        // Writes the field directly, so ParseInfo is not re-run here; ValidChange
                        // is what keeps ValidRename current for edited text.
                        _renameFormat = _rename.BuildingValue;
                        return null;
                    }
                });
            }
        }

        public bool ValidRename
        {
            get { return _validRename; }
            set
            {
                if (value == _validRename) return;
                _validRename = value;
                RaisePropertyChanged(nameof(ValidRename));
            }
        }

        private void ParseInfo()
        {
            var info = BulkRenameInputInfo.ParseInput(_renameFormat);
            ValidRename = info.ErrorMessage == null;
        }

        /// <summary>
        /// A new command object is created on each read of this property.
        /// </summary>
        public ICommand Apply => new AsyncDelegateCommand<object>(async _ =>
        {
            var command = new BulkRenameCommand(_facade, ToysToRename, _renameFormat);
            await command.Run();
            ForceClose();
        });

        /// <summary>
        /// Closes without renaming anything.
        /// </summary>
        public ICommand Cancel => new AsyncDelegateCommand(async _ =>
        {
            ForceClose();
        });

        public override string Title => LocalizedStrings.Bulk_Rename;
    }
}
