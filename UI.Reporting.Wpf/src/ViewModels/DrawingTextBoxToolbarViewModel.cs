/*
 * Backs the formatting toolbar for text boxes on a drawing. Each command property picks its
 * command from the number of entries in SelectedTextBoxes: with none it returns null, with one it
 * returns that box's own RadRichTextBox command, and with more it returns a Multi… command built
 * over the whole dictionary and the Facade. The getters build these commands on each read, so
 * callers change SelectedTextBoxes and then call RefreshCommands to make bindings read them again.
 * The class also provides the fields that can be inserted into text: a fixed list built in the
 * constructor, and custom fields that the shared helper returns on every read and that
 * AddCustomField extends through a dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Telerik.Windows.Controls;
using UI.Localization;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Reports;
using UI.Reporting.Wpf.Helpers;
using UI.Reporting.Wpf.RichTextBoxCommands;
using UI.Reporting.Wpf.Views;
using UI.Interfaces.Commands.Base;

namespace UI.Reporting.Wpf.ViewModels {
    public class DrawingTextBoxToolbarViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved once from the injector and shared by every instance of this class.
        /// </summary>
        private static readonly IGarsaliaRichTextBoxHelper _rtbHelper = GarsaliaLightVmBase.Injector.GetInstance<IGarsaliaRichTextBoxHelper>();

        public DrawingSelectionManager SelectionManager { get; set; }
        /// <summary>
        /// Every command getter reads Count on this field, so it must be assigned before any
        /// binding evaluates those properties.
        /// </summary>
        public Dictionary<DrawingAnnotation, RadRichTextBox> SelectedTextBoxes;
        public DrawingTextBoxToolbarViewModel() : base()
        {
            // The page and page-total fields render "#". The unit fields take delegates, so the
            // current length and angle units are read and translated each time the delegate runs,
            // not fixed when the toolbar is built.
            StaticFields = new List<RtbField>
            {
                new RtbPageField(() => "#"),
                new RtbPageTotalField(() => "#"),
                new RtbDateField(),
                new RtbTimeField(),
                new RtbUsernameField(),
                new RtbLengthUnitsField(() => Facade.Building.Converter.DisplayFormatter.LengthUnits.GetLocalizationKey().Translate()),
                new RtbAngleUnitsField(() => Facade.Building.Converter.DisplayFormatter.AngleUnits.GetLocalizationKey().Translate())
            };
        }

        public List<RtbField> StaticFields { get; }
        /// <summary>
        /// Not cached: each read asks the helper again, so raising a change for CustomFields lets
        /// bindings see newly added fields.
        /// </summary>
        public List<IRtbCustomField> CustomFields => _rtbHelper.GetAllCustomFields(Facade);

        /// <summary>
        /// Call after SelectedTextBoxes changes. Each notified getter then rebuilds its command
        /// against the new selection, so the strings must match the property names exactly.
        /// </summary>
        public void RefreshCommands()
        {
            RaisePropertyChanged("ToggleBoldCommand");
            RaisePropertyChanged("ToggleItalicCommand");
            RaisePropertyChanged("ToggleUnderlineCommand");
            RaisePropertyChanged("ChangeFontFamilyCommand");
            RaisePropertyChanged("ChangeFontSizeCommand");
            RaisePropertyChanged("ChangeTextAlignmentCommand");
            RaisePropertyChanged("ChangeFontForeColorCommand");
        }

        public RichTextBoxCommandBase ToggleBoldCommand {
            get {
                // With two selected boxes, every read of this property creates a new
                // MultiToggleBoldCommand over both boxes. With exactly one box, the command owned
                // by that box's RadRichTextBox is returned instead.
                switch (SelectedTextBoxes.Count) {
                    case 0:
                        break;
                    case 1:
                        return SelectedTextBoxes.First().Value.Commands.ToggleBoldCommand;
                    default:
                        return new MultiToggleBoldCommand(SelectedTextBoxes, Facade);
                }

                return null;
            }
        }
        public RichTextBoxCommandBase ToggleItalicCommand {
            get {
                switch (SelectedTextBoxes.Count) {
                    case 0:
                        break;
                    case 1:
                        return SelectedTextBoxes.First().Value.Commands.ToggleItalicCommand;
                    default:
                        return new MultiToggleItalicCommand(SelectedTextBoxes, Facade);
                }

                return null;
            }
        }
        public RichTextBoxCommandBase ToggleUnderlineCommand {
            get {
                switch (SelectedTextBoxes.Count) {
                    case 0:
                        break;
                    case 1:
                        return SelectedTextBoxes.First().Value.Commands.ToggleUnderlineCommand;
                    default:
                        return new MultiToggleUnderlineCommand(SelectedTextBoxes, Facade);
                }

                return null;
            }
        }

        public RichTextBoxCommandBase ChangeTextAlignmentCommand {
            get {
                switch (SelectedTextBoxes.Count) {
                    case 0:
                        break;
                    case 1:
                        return SelectedTextBoxes.First().Value.Commands.ChangeTextAlignmentCommand;
                    default:
                        return new MultiChangeTextAlignmentCommand(SelectedTextBoxes, Facade);
                }

                return null;
            }
        }

        public RichTextBoxCommandBase ChangeFontFamilyCommand
        {
            get
            {
                switch (SelectedTextBoxes.Count) {
                    case 0:
                        break;
                    case 1:
                        return SelectedTextBoxes.First().Value.Commands.ChangeFontFamilyCommand;
                    default:
                        return new MultiChangeFontFamilyCommand(SelectedTextBoxes, Facade);
                }

                return null;
            }
        }

        public RichTextBoxCommandBase ChangeFontSizeCommand
        {
            get
            {
                switch (SelectedTextBoxes.Count) {
                    case 0:
                        break;
                    case 1:
                        return SelectedTextBoxes.First().Value.Commands.ChangeFontSizeCommand;
                    default:
                        return new MultiChangeFontSizeCommand(SelectedTextBoxes, Facade);
                }

                return null;
            }
        }

        public RichTextBoxCommandBase ChangeFontForeColorCommand
        {
            get
            {
                // Unlike the other getters, this one has no single-box case: one selected box and
                // five selected boxes both get the Multi command, and only an empty selection
                // returns null.
                switch (SelectedTextBoxes.Count) {
                    case 0:
                        break;
                    default:
                        return new MultiChangeFontForeColorCommand(SelectedTextBoxes, Facade);
                }

                return null;
            }
        }

        /// <summary>
        /// Opens the add-field dialog, owned by the first open DrawingWindowView or by no window
        /// when none exists or Application.Current is null. It waits for the dialog to close and
        /// then returns the dialog's NewField.
        /// </summary>
        public async Task<IRtbCustomField> AddCustomField(ICommandRunner overrideCommandRunner = null)
        {
            var addCustomFieldVm = new AddCustomFieldViewModel(Facade, Application.Current?.Windows.OfType<DrawingWindowView>().FirstOrDefault());
            await addCustomFieldVm.Show();
            // Raised after the await, so the re-read of CustomFields includes any field created in
            // the dialog.
            RaisePropertyChanged("CustomFields");
            return addCustomFieldVm.NewField;
        }
    }
}
