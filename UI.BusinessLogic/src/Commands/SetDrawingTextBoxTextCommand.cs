/*
 * Undoable text change on one or more drawing text-box annotations, taking the old and new text
 * for each annotation as dictionaries. Do changes nothing; Redo writes the new text and Undo
 * writes the previous text, each onto the text-box view model that wraps each annotation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetDrawingTextBoxTextCommand : CommandBase
    {
        private readonly Dictionary<DrawingAnnotation, string> _previousText;
        private readonly Dictionary<DrawingAnnotation, string> _newText;


        public SetDrawingTextBoxTextCommand(IFacade facade, Dictionary<DrawingAnnotation, string> newText, Dictionary<DrawingAnnotation, string> previousText)
            : base(facade)
        {
            _newText = newText;
            _previousText = previousText;
        }

        public override async Task Do()
        {
        }

        public override async Task Undo()
        {
            foreach (var kp in _previousText)
            {
                // The loop stops at the first entry whose annotation does not resolve to a
                // text-box view model, so entries after it keep their current text.
                if (!(Facade.WaitForToyToBeWrapped(kp.Key) is DrawingAnnotationToyViewModel daVm) || !(daVm.AnnotationVm is TextBoxAnnotationViewModel tbVm))
                {
                    return;
                }

                tbVm.TextSource = kp.Value;
            }
        }

        public override async Task Redo()
        {
            foreach (var kp in _newText)
            {
                // Same rule as in Undo: an entry that resolves to anything but a text-box view
                // model ends the loop.
                if (!(Facade.WaitForToyToBeWrapped(kp.Key) is DrawingAnnotationToyViewModel daVm) || !(daVm.AnnotationVm is TextBoxAnnotationViewModel tbVm))
                {
                    return;
                }

                tbVm.TextSource = kp.Value;
            }
        }

        public override string Description
        {
            get
            {
                return Strings.Set_Drawing_Text;

            }
            set
            {

            }
        }
    }
}
