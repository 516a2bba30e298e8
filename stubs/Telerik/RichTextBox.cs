// Stand-in for Telerik UI for WPF RichTextBox (RadRichTextBox, its document model, fields, RTF/plain-text format
// providers and the box commands): the members the drawing text boxes call, compile only (no rich text engine).
// A document is kept as the text it was imported from; fields and spans are plain objects.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxCommands;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Fields;
using Telerik.Windows.Documents.RichTextBoxCommands;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Formatting commands flip or set document-wide values on RadDocument rather than formatting
    /// any text, fields are appended as FieldRangeStart children, and the format providers pass the
    /// imported string back out unchanged.
    /// </summary>
    public class RadRichTextBox : Control
    {
        public RadRichTextBox()
        {
            Commands = new RichTextBoxCommandsCollection(this);
        }

        public RadDocument Document { get; set; } = new RadDocument();
        public RichTextBoxCommandsCollection Commands { get; }
        public bool IsReadOnly { get; set; }
        public bool IsFocusable { get; set; } = true;
        public event EventHandler CurrentSpanStyleChanged;

        /// <summary>
        /// Toggles one flag for the whole document; the library applies bold to the selection or
        /// caret position.
        /// </summary>
        public void ToggleBold() => Document.Bold = !Document.Bold;
        public void ToggleItalic() => Document.Italic = !Document.Italic;
        public void UpdateField(FieldRangeStart fieldStart) => new RadDocumentEditor(Document).UpdateField(fieldStart);
        public void InsertField(Field field) => new RadDocumentEditor(Document).InsertField(field);
        protected void OnCurrentSpanStyleChanged() => CurrentSpanStyleChanged?.Invoke(this, EventArgs.Empty);
    }

    public class RadRibbonComboBox : ComboBox
    {
    }

    public class RadRibbonComboBoxItem : ComboBoxItem
    {
    }

    public class RadRibbonToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
    }

    public class RadRibbonButton : Button
    {
    }

    public class RadSplitButton : Button
    {
    }

    public class RadRibbonGroup : HeaderedItemsControl
    {
    }
}

namespace Telerik.Windows.Controls.RichTextBoxCommands
{
    /// <summary>The commands of one rich text box.</summary>
    public class RichTextBoxCommandsCollection
    {
        public RichTextBoxCommandsCollection(RadRichTextBox box)
        {
            ToggleBoldCommand = new ToggleBoldCommand(box);
            ToggleItalicCommand = new ToggleItalicCommand(box);
            ToggleUnderlineCommand = new ToggleUnderlineCommand(box);
            ChangeTextAlignmentCommand = new ChangeTextAlignmentCommand(box);
            ChangeFontFamilyCommand = new ChangeFontFamilyCommand(box);
            ChangeFontSizeCommand = new ChangeFontSizeCommand(box);
            ChangeFontForeColorCommand = new ChangeFontForeColorCommand(box);
        }

        public ToggleCommandBase ToggleBoldCommand { get; }
        public ToggleCommandBase ToggleItalicCommand { get; }
        public ToggleCommandBase ToggleUnderlineCommand { get; }
        public RichTextBoxCommandBase ChangeTextAlignmentCommand { get; }
        public RichTextBoxCommandBase ChangeFontFamilyCommand { get; }
        public RichTextBoxCommandBase ChangeFontSizeCommand { get; }
        public RichTextBoxCommandBase ChangeFontForeColorCommand { get; }
    }
}

namespace Telerik.Windows.Documents.RichTextBoxCommands
{
    public abstract class RichTextBoxCommandBase : ICommand
    {
        protected RichTextBoxCommandBase(RadRichTextBox associatedRichTextBox)
        {
            AssociatedRichTextBox = associatedRichTextBox;
        }

        public RadRichTextBox AssociatedRichTextBox { get; }
        public event EventHandler CanExecuteChanged;
        public virtual bool CanExecute(object parameter) => AssociatedRichTextBox != null;
        public void Execute(object parameter) => ExecuteOverride(parameter);
        protected virtual void ExecuteOverride(object parameter)
        {
        }
        protected void OnCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class ToggleCommandBase : RichTextBoxCommandBase
    {
        protected ToggleCommandBase(RadRichTextBox associatedRichTextBox) : base(associatedRichTextBox)
        {
        }

        protected virtual bool GetToggleState() => false;
    }

    public class ToggleBoldCommand : ToggleCommandBase
    {
        public ToggleBoldCommand(RadRichTextBox box) : base(box) { }
        protected override void ExecuteOverride(object parameter) => AssociatedRichTextBox.ToggleBold();
        protected override bool GetToggleState() => AssociatedRichTextBox.Document.Bold;
    }

    public class ToggleItalicCommand : ToggleCommandBase
    {
        public ToggleItalicCommand(RadRichTextBox box) : base(box) { }
        protected override void ExecuteOverride(object parameter) => AssociatedRichTextBox.ToggleItalic();
        protected override bool GetToggleState() => AssociatedRichTextBox.Document.Italic;
    }

    public class ToggleUnderlineCommand : ToggleCommandBase
    {
        public ToggleUnderlineCommand(RadRichTextBox box) : base(box) { }
        protected override void ExecuteOverride(object parameter) => AssociatedRichTextBox.Document.Underline = !AssociatedRichTextBox.Document.Underline;
        protected override bool GetToggleState() => AssociatedRichTextBox.Document.Underline;
    }

    public class ChangeTextAlignmentCommand : RichTextBoxCommandBase
    {
        public ChangeTextAlignmentCommand(RadRichTextBox box) : base(box) { }

        protected override void ExecuteOverride(object parameter)
        {
            if (TryConvertCommandParameter(parameter, out var alignment))
                AssociatedRichTextBox.Document.Alignment = alignment;
        }

        public static bool TryConvertCommandParameter(object parameter, out RadTextAlignment alignment)
        {
            if (parameter is RadTextAlignment a)
            {
                alignment = a;
                return true;
            }
            return Enum.TryParse(parameter as string, true, out alignment);
        }
    }

    public class ChangeFontFamilyCommand : RichTextBoxCommandBase
    {
        public ChangeFontFamilyCommand(RadRichTextBox box) : base(box) { }
        protected override void ExecuteOverride(object parameter) => AssociatedRichTextBox.Document.FontFamily = parameter as FontFamily ?? AssociatedRichTextBox.Document.FontFamily;
    }

    public class ChangeFontSizeCommand : RichTextBoxCommandBase
    {
        public ChangeFontSizeCommand(RadRichTextBox box) : base(box) { }
        protected override void ExecuteOverride(object parameter) => AssociatedRichTextBox.Document.FontSize = Convert.ToDouble(parameter);
    }

    public class ChangeFontForeColorCommand : RichTextBoxCommandBase
    {
        public ChangeFontForeColorCommand(RadRichTextBox box) : base(box) { }
        protected override void ExecuteOverride(object parameter)
        {
            if (parameter is Color color)
                AssociatedRichTextBox.Document.ForeColor = color;
        }
    }
}

namespace Telerik.Windows.Documents.Model
{
    public enum RadTextAlignment
    {
        Left,
        Center,
        Right,
        Justified
    }

    public abstract class DocumentElement
    {
        public List<DocumentElement> Children { get; } = new List<DocumentElement>();

        public IEnumerable<T> EnumerateChildrenOfType<T>() where T : DocumentElement =>
            Children.SelectMany(c => (c is T t ? new[] { t } : Enumerable.Empty<T>()).Concat(c.EnumerateChildrenOfType<T>()));
    }

    public abstract class Inline : DocumentElement
    {
    }

    public class Span : Inline
    {
        public Span()
        {
        }

        public Span(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public Color ForeColor { get; set; } = Colors.Black;

        /// <summary>
        /// Only ForeColor is copied from the style; the library copies every property the style
        /// sets.
        /// </summary>
        public void CopyPropertiesFromStyle(Styles.StyleDefinition style)
        {
            if (style?.ForeColor != null)
                ForeColor = style.ForeColor.Value;
        }
    }

    /// <summary>A document: its elements, the text it was imported from, and the box formatting the commands set.</summary>
    public class RadDocument : DocumentElement
    {
        public string Text { get; set; }
        public DocumentSelection Selection { get; } = new DocumentSelection();
        public DocumentPosition CaretPosition { get; } = new DocumentPosition();
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public RadTextAlignment Alignment { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Color ForeColor { get; set; } = Colors.Black;
    }

    public class DocumentPosition
    {
        public DocumentElement Element { get; private set; }
        public void MoveToStartOfDocumentElement(DocumentElement element) => Element = element;
    }

    public class DocumentSelection
    {
        private readonly List<DocumentPosition> _ranges = new List<DocumentPosition>();
        public bool IsEmpty => _ranges.Count == 0;
        /// <summary>
        /// SelectAll only adds an empty position, so it just makes IsEmpty false; the library
        /// selects from document start to end.
        /// </summary>
        public void SelectAll() => _ranges.Add(new DocumentPosition());
        public void Clear() => _ranges.Clear();
        public void AddSelectionStart(DocumentPosition position) => _ranges.Add(position);
        public void AddSelectionEnd(DocumentPosition position) => _ranges.Add(position);
    }

    public class DocumentFragment
    {
        public Inline Inline { get; private set; }
        public static DocumentFragment CreateFromInline(Inline inline) => new DocumentFragment { Inline = inline };
    }

    /// <summary>Edits a document: fields are inserted at its end, updated and deleted.</summary>
    public class RadDocumentEditor
    {
        public RadDocumentEditor(RadDocument document)
        {
            Document = document;
        }

        public RadDocument Document { get; }

        public void InsertField(Field field)
        {
            // The library inserts at the caret; here the field start is always appended as the
            // last child, and no code or result is built until Update runs.
            var start = new FieldRangeStart { Field = field };
            field.FieldStart = start;
            Document.Children.Add(start);
        }

        public void UpdateField(FieldRangeStart fieldStart) => fieldStart?.Field?.Update();

        /// <summary>
        /// deletePreviousCharacter is ignored and the whole element at the caret is removed, if
        /// there is one; the library deletes the selection or one character.
        /// </summary>
        public void Delete(bool deletePreviousCharacter)
        {
            if (Document.CaretPosition.Element != null)
                Document.Children.Remove(Document.CaretPosition.Element);
        }
    }
}

namespace Telerik.Windows.Documents.Model.Styles
{
    public class StyleDefinition
    {
        public Color? ForeColor { get; set; }
    }
}

namespace Telerik.Windows.Documents.Model.Fields
{
    using Telerik.Windows.Documents.Model.Fields.CodeExpressions;

    public class FieldRangeStart : Inline
    {
        public Field Field { get; set; }
    }

    public class FieldPropertyDefinition
    {
        public FieldPropertyDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class FieldProperty
    {
        public FieldProperty(Field field, FieldPropertyDefinition definition)
        {
            Field = field;
            Definition = definition;
        }

        public Field Field { get; }
        public FieldPropertyDefinition Definition { get; }
        public object Value { get; private set; }
        public void SetValue(object value) => Value = value;
        public void CopyPropertiesFrom(FieldProperty other) => Value = other?.Value;
    }

    public class FieldCodeBuilder
    {
        public List<FieldProperty> Arguments { get; } = new List<FieldProperty>();
        public void SetFieldArgument(FieldProperty property) => Arguments.Add(property);
    }

    public abstract class Field
    {
        public abstract string FieldTypeName { get; }
        public FieldRangeStart FieldStart { get; set; }
        public DocumentFragment Result { get; private set; }
        public DocumentFragment Code { get; private set; }
        protected FieldCodeBuilder CodeBuilder { get; private set; } = new FieldCodeBuilder();

        public abstract Field CreateInstance();

        public virtual void CopyPropertiesFrom(Field fromField)
        {
        }

        protected virtual void CopyPropertiesFromCodeExpression(FieldCodeExpression fieldCodeExpression)
        {
        }

        protected virtual void BuildCodeOverride()
        {
        }

        protected abstract DocumentFragment GetResultFragment();

        protected virtual DocumentFragment GetCodeFragment() => null;

        /// <summary>Rebuilds the field's code and result.</summary>
        public void Update()
        {
            CodeBuilder = new FieldCodeBuilder();
            BuildCodeOverride();
            Code = GetCodeFragment();
            Result = GetResultFragment();
        }
    }

    public abstract class CodeBasedField : Field
    {
    }

    public static class CodeBasedFieldFactory
    {
        private static readonly Dictionary<string, Func<CodeBasedField>> Factories = new Dictionary<string, Func<CodeBasedField>>();

        public static void RegisterFieldType(string fieldTypeName, Func<CodeBasedField> factory)
        {
            lock (Factories)
                Factories[fieldTypeName] = factory;
        }

        public static CodeBasedField CreateField(string fieldTypeName)
        {
            lock (Factories)
                return Factories.TryGetValue(fieldTypeName, out var f) ? f() : null;
        }
    }

    public class FieldTypeUpdateInfo
    {
        public int Priority { get; set; }
    }

    public static class FieldsUpdateManager
    {
        private static readonly Dictionary<Type, FieldTypeUpdateInfo> Infos = new Dictionary<Type, FieldTypeUpdateInfo>();

        public static void RegisterFieldUpdateInfo(Type fieldType, FieldTypeUpdateInfo info)
        {
            lock (Infos)
                Infos[fieldType] = info;
        }
    }
}

namespace Telerik.Windows.Documents.Model.Fields.CodeExpressions
{
    public abstract class FieldCodeExpression
    {
    }

    public abstract class FieldNodeWithArgumentBase : FieldCodeExpression
    {
        public object FieldArgumentNode { get; set; }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Rtf
{
    /// <summary>Reads and writes a document as text (no RTF parsing in the stand-in).</summary>
    public class RtfFormatProvider
    {
        public RadDocument Import(string input) => new RadDocument { Text = input };
        /// <summary>
        /// Returns the imported string as it was, so command formatting, inserted fields and
        /// deletions are never written out; the library exports the current document.
        /// </summary>
        public string Export(RadDocument document) => document?.Text;
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Txt
{
    public class TxtFormatProvider
    {
        public RadDocument Import(string input) => new RadDocument { Text = input };
        /// <summary>
        /// As with the RTF provider, this is the stored string, not the current document content.
        /// </summary>
        public string Export(RadDocument document) => document?.Text;
    }
}

namespace Telerik.Windows.Documents.TextSearch
{
    public class TextRange
    {
        public DocumentPosition StartPosition { get; set; }
        public DocumentPosition EndPosition { get; set; }
    }

    /// <summary>Finds text in a document's text.</summary>
    public class DocumentTextSearch
    {
        private readonly RadDocument _document;

        public DocumentTextSearch(RadDocument document)
        {
            _document = document;
        }

        public IEnumerable<TextRange> FindAll(string text)
        {
            var source = _document?.Text ?? string.Empty;
            // Counts non-overlapping ordinal matches in the imported text: in "aaaa", a search for
            // "aa" yields two ranges. Each range's positions point at no element, unlike the
            // library, whose ranges locate the match.
            for (var i = string.IsNullOrEmpty(text) ? -1 : source.IndexOf(text, StringComparison.Ordinal); i >= 0; i = source.IndexOf(text, i + text.Length, StringComparison.Ordinal))
                yield return new TextRange { StartPosition = new DocumentPosition(), EndPosition = new DocumentPosition() };
        }
    }
}

namespace Telerik.Windows.Documents.UI.Extensibility
{
    public static class RadCompositionInitializer
    {
        public static ComposablePartCatalog Catalog { get; set; }
    }
}

namespace Telerik.Windows.Documents.Layout
{
    public enum LayoutMode
    {
        Flow,
        Paged
    }
}

namespace Telerik.Windows.Documents.Media
{
    public static class ColorExtensions
    {
        public static Color WithAlpha(this Color color, byte alpha) => Color.FromArgb(alpha, color.R, color.G, color.B);
    }
}
