/*
 * Undoable removal of a custom data field. Do finds the data-fields view model, records the
 * field's position, removes the field and refreshes the list. It then strips the field from every
 * text-box annotation that contains it, saving each changed annotation's old text. Undo puts the
 * field back at the saved position and writes the saved text back into those annotations.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class RemoveDataFieldCommand : CommandBase
    {
        /// <summary>
        /// Resolved once from the container when the type is first used, and shared by all
        /// instances.
        /// </summary>
        private static readonly IGarsaliaRichTextBoxHelper RtbHelper = Injection.IoC.Current.Container.GetInstance<IGarsaliaRichTextBoxHelper>();

        private readonly DataFieldsToy _dataFields;
        private readonly IRtbCustomField _fieldToRemove;
        /// <summary>
        /// Position the field held before removal, used by Undo to reinsert it in the same place.
        /// </summary>
        private int _indexOfField;
        /// <summary>
        /// Holds only annotations whose text actually changed; it stays null until Do has found at
        /// least one drawing annotation view model, and Undo then skips restoring text.
        /// </summary>
        private Dictionary<TextBoxAnnotationViewModel, string> _originalText;

        public RemoveDataFieldCommand(IFacade facade, DataFieldsToy dataFields, IRtbCustomField fieldToRemove) : base(facade)
        {
            _dataFields = dataFields;
            _fieldToRemove = fieldToRemove;
        }

        public override async Task Do()
        {
            var dataFieldsToyVm = (DataFieldsToyViewModel)Facade.WaitForToyToBeWrapped(_dataFields);
            _indexOfField = dataFieldsToyVm.CustomFields.IndexOf(_fieldToRemove);
            dataFieldsToyVm.CustomFields.Remove(_fieldToRemove);
            Facade.RequestRefresh(dataFieldsToyVm.DataFields);

            ProcessAffectedTextBoxAnnotations();
        }

        public override async Task Undo()
        {
            var dataFieldsToyVm = (DataFieldsToyViewModel)Facade.WaitForToyToBeWrapped(_dataFields);
            dataFieldsToyVm.CustomFields.Insert(_indexOfField, _fieldToRemove);
            Facade.RequestRefresh(dataFieldsToyVm.DataFields);

            if (_originalText != null)
            {
                foreach (var kp in _originalText)
                {
                    kp.Key.TextSource = kp.Value;
                }
            }
        }

        public sealed override string Description
        {
            get
            {
                return Strings.Remove_Data_Field;
            }
            set
            {
            }
        }

        private void ProcessAffectedTextBoxAnnotations()
        {
            var drawingAnnotationToyViewModels = Facade.AllToyViewModels.OfType<DrawingAnnotationToyViewModel>().ToList();
            if (!drawingAnnotationToyViewModels.Any())
            {
                return;
            }

            // A fresh dictionary is made on each call, so only the annotations changed by this
            // call are kept for Undo.
            _originalText = new Dictionary<TextBoxAnnotationViewModel, string>();
            foreach (var drawingAnnotationToyViewModel in drawingAnnotationToyViewModels)
            {
                // Only text-box annotations are checked; other annotation kinds are left alone.
                if (!(drawingAnnotationToyViewModel.AnnotationVm is TextBoxAnnotationViewModel tbAnnotationVm))
                {
                    continue;
                }

                string updatedText; 
                if (RtbHelper.RemoveField(tbAnnotationVm, _fieldToRemove, out updatedText))
                {
                    // The old text is saved before the new text is assigned, so Undo can restore
                    // it.
                    _originalText.Add(tbAnnotationVm, tbAnnotationVm.TextSource);
                    tbAnnotationVm.TextSource = updatedText;
                }
            }

        }
    }
}
