using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Helpers;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels
{
    /// <summary>
    /// A text box on a drawing: its rich text, and the values of the fields the text can hold
    /// (the project's length and angle units, the page and the number of pages).
    /// </summary>
    [Serializable]
    public class TextBoxAnnotationViewModel : AnnotationBaseViewModel, ITextBoxAnnotationVm
    {
        private string _textSource;

        protected TextBoxAnnotationViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _textSource = info.GetString(nameof(TextSource));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(TextSource), _textSource);
        }

        public TextBoxAnnotationViewModel(IFacade facade, DrawingAnnotation annotationToy)
            : base(facade, annotationToy)
        {
        }

        public override bool CanEdit => true;

        /// <summary>The text as RTF.</summary>
        public string TextSource
        {
            get => _textSource;
            set
            {
                _textSource = value;
                RaisePropertyChanged(nameof(TextSource));
            }
        }

        /// <summary>The page the text is printed on (set on the copies a report makes).</summary>
        public int PageNumber { get; set; }

        public string PageString => PageNumber.ToString();

        /// <summary>The number of printed pages (set on the copies a report makes, once all pages are laid out); 0 when not printed.</summary>
        public int PageTotal { get; set; }

        /// <summary>The annotation toy this text box shows.</summary>
        public DrawingAnnotation Toy => _annotationToy;

        public string PageTotalString => PageTotal > 0 ? PageTotal.ToString() : (_facade?.Building?.Root?.GetSpecificDescendentToys<DrawingToy>().Count() ?? 0).ToString();

        public string LengthUnitsString => _facade?.Settings?.UnitsProfile?.LengthUnits.GetLocalizationKey(true);

        public string AngleUnitsString => _facade?.Settings?.UnitsProfile?.AngleUnits.GetLocalizationKey(true);

        /// <summary>A copy of this text box with the same text, for one printed page.</summary>
        public TextBoxAnnotationViewModel CreateCopy()
        {
            var copy = new TextBoxAnnotationViewModel(_facade, _annotationToy);
            copy.Set(this);
            copy.PageNumber = PageNumber;
            return copy;
        }

        /// <summary>Refills the fields of the given kind (e.g. the page field) in the text.</summary>
        public void UpdateField(Type fieldType)
        {
            IoC.GetInstance<IGarsaliaRichTextBoxHelper>()?.UpdateField(this, fieldType);
        }

        public override void Set(AnnotationBaseViewModel source)
        {
            base.Set(source);
            if (source is TextBoxAnnotationViewModel textBox)
            {
                TextSource = textBox.TextSource;
            }
        }
    }
}
