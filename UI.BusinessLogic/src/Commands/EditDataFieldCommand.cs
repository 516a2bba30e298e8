/*
 * Sets a data field to a new value as an undoable command and carries the change into the drawing
 * text boxes that show the field. Do waits for the data-fields view model and requests a refresh
 * of its field list. It then saves the field's current value, stores the new one, registers the
 * field with the shared rich-text helper and rewrites each affected text box, remembering its
 * earlier text. Undo puts back the remembered text sources and the saved value, so it relies on Do
 * having run first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class EditDataFieldCommand : CommandBase
    {
        #region Statics

        /// <summary>
        /// Resolved once from the container when the class is first used and shared by all
        /// instances. It both registers the edited field and computes each text box's updated text.
        /// </summary>
        static readonly IGarsaliaRichTextBoxHelper RtbHelper = IoC.Current.Container.GetInstance<IGarsaliaRichTextBoxHelper>();

        #endregion Statics

        #region Fields

        private readonly string _newValue;
        private readonly DataFieldsToy _dataFields;
        private readonly IRtbCustomField _fieldToEdit;
        /// <summary>
        /// Maps each rewritten text box view model to its text before the edit. It stays null when
        /// no annotation view models existed during Do, which Undo checks for.
        /// </summary>
        private Dictionary<TextBoxAnnotationViewModel, string> _originalText;
        private string _oldValue;

        #endregion Fields

        #region Constructor

        public EditDataFieldCommand(IFacade facade, DataFieldsToy dataFields, IRtbCustomField fieldToEdit, string newValue) : base(facade)
        {
            _dataFields = dataFields;
            _fieldToEdit = fieldToEdit;
            _newValue = newValue;
        }
        #endregion Constructor
        #region Methods

        /// <summary>
        /// Does the given step.
        /// </summary>
        public override async Task Do()
        {
            var dataFieldsVm = (DataFieldsToyViewModel) Facade.WaitForToyToBeWrapped(_dataFields);
            Facade.RequestRefresh(dataFieldsVm.DataFields);

            // Store the old value so it can be reverted if needed
            _oldValue = _fieldToEdit.Value;
            _fieldToEdit.Value = _newValue;

            RtbHelper.RegisterCustomField(_fieldToEdit);

            // Refresh all relevant textbox layouts
            ProcessAffectedTextBoxAnnotations();
        }

        /// <summary>
        /// Undoes the given step.
        /// </summary>
        public override async Task Undo()
        {
            var dataFieldsVm = (DataFieldsToyViewModel)Facade.WaitForToyToBeWrapped(_dataFields);
            Facade.RequestRefresh(dataFieldsVm.DataFields);

            if (_originalText != null)
                foreach (var textbox in _originalText)
                    textbox.Key.TextSource = textbox.Value;
            _fieldToEdit.Value = _oldValue;
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public sealed override string Description
        {
            // The setter ignores any value, so the description is always this localized string.
            get { return Strings.SetDataFieldValue; }
            set { }
        }

        private void ProcessAffectedTextBoxAnnotations()
        {
            // Grab all relevant annotations
            var annotations = Facade.AllToyViewModels.OfType<DrawingAnnotationToyViewModel>().ToList();
            if (!annotations.Any())
                return;
            _originalText = new Dictionary<TextBoxAnnotationViewModel, string>();

            TextBoxAnnotationViewModel tbvm;
            string newText;
            foreach (var annotation in annotations)
            {
                tbvm = annotation.AnnotationVm as TextBoxAnnotationViewModel;
                // Only annotations that wrap a text box and for which UpdateField returns true are
                // rewritten and recorded. The others keep their text and are not touched by Undo.
                if (tbvm == null || !RtbHelper.UpdateField(tbvm, _fieldToEdit, out newText))
                    continue;

                _originalText.Add(tbvm, tbvm.TextSource);
                tbvm.TextSource = newText;
            }
        }

        #endregion Methods
    }
}
