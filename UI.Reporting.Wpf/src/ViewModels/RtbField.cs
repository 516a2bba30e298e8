/*
 * Base for rich-text fields whose shown text comes from a delegate. Each field stores its text in
 * a FieldProperty written into the field code. Its result is a span styled from the style captured
 * before the last refresh, or else from the field start, and its code view shows the placeholder
 * {FieldTypeName}. The Refresh overloads capture the current style, register this instance with
 * the field factory while the editor updates the field, and then restore the generic instance used
 * for lists and dialogs.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Fields;
using Telerik.Windows.Documents.Model.Styles;
using UI.Interfaces.Reports;

namespace UI.Reporting.Wpf.ViewModels
{
    //Abstract representation of a RichTextBox (RTB) Field
    public abstract class RtbField : CodeBasedField, INotifyPropertyChanged, IRtbField
    {
        public FieldProperty FieldProperty;
        /// <summary>
        /// Supplies the displayed text; it is read by DisplayValue and GetResultFragment, and
        /// CopyPropertiesFrom shares it by reference.
        /// </summary>
        public Func<string> ValueFunc;
        public abstract string Description { get; }
        protected abstract RtbField GenericInstance { get; }
        public StyleDefinition PreUpdateStyle { get; set; }

        /// <summary>
        /// Returns whatever GenericInstance yields, so subclasses that do not override this get
        /// that object rather than a copy of this field.
        /// </summary>
        public override Field CreateInstance()
        {
            //Return static instance for displaying RTB fields in lists and dialogs
            return GenericInstance;
        }

        //Refreshes the field with the proper display key and value
        public void Refresh(RadDocumentEditor parser, Func<string> valueFunc)
        {
            // The style is captured before the update so the refreshed result keeps the formatting
            // of the text it replaces.
            PreUpdateStyle = GetCurrentStyle(FieldStart);
            ValueFunc = valueFunc;
            // This instance is registered under FieldTypeName only for the duration of
            // UpdateField, and the generic registration is restored right after, so the update can
            // build from this field's ValueFunc and captured style.
            CodeBasedFieldFactory.RegisterFieldType(FieldTypeName, () => this);
            parser.UpdateField(FieldStart);
            CodeBasedFieldFactory.RegisterFieldType(FieldTypeName, () => GenericInstance);
        }

        //Refreshes the field with the proper display key and value using default update
        public void Refresh(RadDocumentEditor parser)
        {
            // Unlike the RadRichTextBox overloads, the editor overloads leave PreUpdateStyle set
            // after they return.
            PreUpdateStyle = GetCurrentStyle(FieldStart);
            CodeBasedFieldFactory.RegisterFieldType(FieldTypeName, () => this);
            parser.UpdateField(FieldStart);
            CodeBasedFieldFactory.RegisterFieldType(FieldTypeName, () => GenericInstance);
        }

        //Refreshes the field with the proper display key and value
        public void Refresh(RadRichTextBox parser, Func<string> valueFunc)
        {
            PreUpdateStyle = GetCurrentStyle(FieldStart);
            ValueFunc = valueFunc;
            CodeBasedFieldFactory.RegisterFieldType(FieldTypeName, () => this);
            parser.UpdateField(FieldStart);
            CodeBasedFieldFactory.RegisterFieldType(FieldTypeName, () => GenericInstance);
            // Clearing the style makes later renders fall back to the field start's current style.
            PreUpdateStyle = null;
        }

        //Refreshes the field with the proper display key and value using default update
        public void Refresh(RadRichTextBox parser)
        {
            PreUpdateStyle = GetCurrentStyle(FieldStart);
            CodeBasedFieldFactory.RegisterFieldType(FieldTypeName, () => this);
            parser.UpdateField(FieldStart);
            CodeBasedFieldFactory.RegisterFieldType(FieldTypeName, () => GenericInstance);
            PreUpdateStyle = null;
        }

        /// <summary>
        /// For example, a FieldTypeName of Page gives "{Page}".
        /// </summary>
        public string DisplayKey => "{" + FieldTypeName + "}";

        public string DisplayValue => ValueFunc?.Invoke();

        protected override void CopyPropertiesFromCodeExpression(Telerik.Windows.Documents.Model.Fields.CodeExpressions.FieldCodeExpression fieldCodeExpression)
        {
            base.CopyPropertiesFromCodeExpression(fieldCodeExpression);
            // When field code is read back, the stored value is restored from the parsed field
            // argument.
            FieldProperty.SetValue(((Telerik.Windows.Documents.Model.Fields.CodeExpressions.FieldNodeWithArgumentBase)fieldCodeExpression).FieldArgumentNode);
        }

        protected override void BuildCodeOverride()
        {
            base.BuildCodeOverride();
            CodeBuilder.SetFieldArgument(FieldProperty);
        }

        public override void CopyPropertiesFrom(Field fromField)
        {
            base.CopyPropertiesFrom(fromField);
            // The cast throws if fromField is not an RtbField.
            var asRtb = (RtbField)fromField;
            PreUpdateStyle = asRtb.PreUpdateStyle;
            ValueFunc = asRtb.ValueFunc;
            FieldProperty.CopyPropertiesFrom(asRtb.FieldProperty);
        }

        protected override DocumentFragment GetResultFragment()
        {
            // ValueFunc is called twice here and must not be null.
            FieldProperty.SetValue(ValueFunc());
            Span span = new Span(ValueFunc());
            // Style priority is the captured pre-update style, then the field start's current
            // style, and otherwise the span's defaults.
            if (PreUpdateStyle != null)
                span.CopyPropertiesFromStyle(PreUpdateStyle);
            else if (FieldStart != null)
                span.CopyPropertiesFromStyle(GetCurrentStyle(FieldStart));
            return DocumentFragment.CreateFromInline(span);
        }

        public static StyleDefinition GetCurrentStyle(FieldRangeStart fs)
        {
            // Reads a non-public DefaultSpanStyle property by reflection and yields null when fs
            // is null or the property is absent.
            var pField = fs?.GetType().GetProperty("DefaultSpanStyle", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            return pField?.GetValue(fs) as StyleDefinition;
        }

        protected override DocumentFragment GetCodeFragment()
        {
            Span span = new Span(DisplayKey);
            if (PreUpdateStyle != null)
                span.CopyPropertiesFromStyle(PreUpdateStyle);
            else if (FieldStart != null)
                span.CopyPropertiesFromStyle(GetCurrentStyle(FieldStart));
            return DocumentFragment.CreateFromInline(span);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Support of localization

        public void OnCultureChanged()
        {
            // On a culture change, Description is re-announced so bound lists pick up the new
            // localized text.
            OnPropertyChanged(nameof(Description));
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
