/*
 * Concrete rich-text fields for page number, page total, date, time, user name, length units,
 * angle units and a user-defined value. Each one sets ValueFunc, wraps a FieldPropertyDefinition
 * named "FieldProperty" in its FieldProperty, and seeds it with the current value at construction.
 * The fields built from a caller's delegate override CreateInstance to copy themselves, while the
 * others fall back to GenericInstance. Date and time text is recomputed in the current culture
 * each time it is read.
 */
using System;
using System.Globalization;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Localization;
using Telerik.Windows.Documents.Model.Fields;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;

namespace UI.Reporting.Wpf.ViewModels
{
    //Concrete representation of a RichTextBox (RTB) Field displaying the current page number
    public class RtbPageField : RtbField
    {
        public static readonly FieldPropertyDefinition PageProperty = new FieldPropertyDefinition("FieldProperty");

        /// <summary>
        /// The generic copy shows "#" instead of a page number, for lists and dialogs.
        /// </summary>
        protected override RtbField GenericInstance => new RtbPageField(() => "#");

        public RtbPageField(Func<string> pageFunc)
        {
            this.ValueFunc = pageFunc;
            FieldProperty = new FieldProperty(this, PageProperty);
            // pageFunc is evaluated immediately, so it must be callable when the field is
            // constructed.
            FieldProperty.SetValue(pageFunc());
        }

        public override Field CreateInstance()
        {
            // The copy shares this field's delegate and then takes its style, value and property
            // through CopyPropertiesFrom.
            var instance = new RtbPageField(this.ValueFunc);
            instance.CopyPropertiesFrom(this);
            return instance;
        }

        public override string Description => Strings.Page_Number;

        public override string FieldTypeName => "Page";
    }

    //Concrete representation of a RichTextBox (RTB) Field displaying the total number of pages
    public class RtbPageTotalField : RtbField
    {
        public static readonly FieldPropertyDefinition PageTotalProperty = new FieldPropertyDefinition("FieldProperty");

        /// <summary>
        /// Uses the same "#" placeholder as the page field.
        /// </summary>
        protected override RtbField GenericInstance => new RtbPageTotalField(() => "#");

        public RtbPageTotalField(Func<string> pageNumberFunc)
        {
            this.ValueFunc = pageNumberFunc;
            FieldProperty = new FieldProperty(this, PageTotalProperty);
            // The property is seeded with the total at construction, and GetResultFragment reads
            // the delegate again on each render.
            FieldProperty.SetValue(ValueFunc());
        }

        public override Field CreateInstance()
        {
            var instance = new RtbPageTotalField(this.ValueFunc);
            instance.CopyPropertiesFrom(this);
            return instance;
        }

        public override string Description => Strings.Page_Total;

        public override string FieldTypeName => "PageTotal";
    }

    //Concrete representation of a RichTextBox (RTB) Field displaying the current date
    public class RtbDateField : RtbField, IRtbCultureDependentField
    {
        public static readonly FieldPropertyDefinition DateProperty = new FieldPropertyDefinition("FieldProperty");

        protected override RtbField GenericInstance => new RtbDateField();

        public RtbDateField()
        {
            // "d" is the culture's short date pattern, and DateTime.Now is read on every call, so
            // each refresh shows the date of that refresh.
            ValueFunc = () => DateTime.Now.ToString("d", CultureInfo.CurrentCulture);
            FieldProperty = new FieldProperty(this, DateProperty);
            FieldProperty.SetValue(ValueFunc());
        }

        public override string Description => Strings.Date;

        public override string FieldTypeName => "Date";
    }

    //Concrete representation of a RichTextBox (RTB) Field displaying the current time
    public class RtbTimeField : RtbField, IRtbCultureDependentField
    {
        public static readonly FieldPropertyDefinition TimeProperty = new FieldPropertyDefinition("FieldProperty");

        protected override RtbField GenericInstance => new RtbTimeField();

        public RtbTimeField()
        {
            // "t" is the culture's short time pattern, and the time is read at each evaluation
            // rather than fixed at construction.
            ValueFunc = () => DateTime.Now.ToString("t", CultureInfo.CurrentCulture);
            FieldProperty = new FieldProperty(this, TimeProperty);
            FieldProperty.SetValue(ValueFunc());
        }

        public override string Description => Strings.Time;

        public override string FieldTypeName => "Time";
    }

    //Concrete representation of a RichTextBox (RTB) Field displaying the current username
    public class RtbUsernameField : RtbField
    {
        public static readonly FieldPropertyDefinition UserNameProperty = new FieldPropertyDefinition("FieldProperty");

        protected override RtbField GenericInstance => new RtbUsernameField();

        public RtbUsernameField()
        {
            // The account name of the process user is read at each evaluation.
            ValueFunc = () => Environment.UserName;
            FieldProperty = new FieldProperty(this, UserNameProperty);
            FieldProperty.SetValue(ValueFunc());
        }

        public override string Description => Strings.User_Name;

        public override string FieldTypeName => "Username";
    }

    //Concrete representation of a RichTextBox (RTB) Field displaying the current length units
    public class RtbLengthUnitsField : RtbField, IRtbUnitsField
    {
        public static readonly FieldPropertyDefinition LengthUnitsProperty = new FieldPropertyDefinition("FieldProperty");

        /// <summary>
        /// Unlike the page fields, the generic copy keeps this field's delegate, so it shows the
        /// same text as this field rather than a placeholder.
        /// </summary>
        protected override RtbField GenericInstance => new RtbLengthUnitsField(ValueFunc);

        public RtbLengthUnitsField(Func<string> lengthUnitsFunc)
        {
            this.ValueFunc = lengthUnitsFunc;
            FieldProperty = new FieldProperty(this, LengthUnitsProperty);
            FieldProperty.SetValue(ValueFunc());
        }

        public override Field CreateInstance()
        {
            var instance = new RtbLengthUnitsField(this.ValueFunc);
            instance.CopyPropertiesFrom(this);
            return instance;
        }

        public override string Description => Strings.Length_Units;

        public override string FieldTypeName => "LengthUnits";
    }

    //Concrete representation of a RichTextBox (RTB) Field displaying the current angle units
    public class RtbAngleUnitsField : RtbField, IRtbUnitsField
    {
        public static readonly FieldPropertyDefinition AngleUnitsProperty = new FieldPropertyDefinition("FieldProperty");

        /// <summary>
        /// The generic copy keeps this field's delegate, as the length-units field does.
        /// </summary>
        protected override RtbField GenericInstance => new RtbAngleUnitsField(ValueFunc);

        public RtbAngleUnitsField(Func<string> angleUnitsFunc)
        {
            this.ValueFunc = angleUnitsFunc;
            FieldProperty = new FieldProperty(this, AngleUnitsProperty);
            FieldProperty.SetValue(ValueFunc());
        }

        public override Field CreateInstance()
        {
            var instance = new RtbAngleUnitsField(this.ValueFunc);
            instance.CopyPropertiesFrom(this);
            return instance;
        }

        public override string Description => Strings.Angle_Units;

        public override string FieldTypeName => "AngleUnits";
    }

    //Concrete representation of a RichTextBox (RTB) Field displaying a custom user value
    public class RtbCustomUserField : RtbField, IRtbCustomField
    {
        public static readonly FieldPropertyDefinition CustomValueProperty = new FieldPropertyDefinition("FieldProperty");

        /// <summary>
        /// The generic copy is a fresh field, so it shows the default description.
        /// </summary>
        protected override RtbField GenericInstance => new RtbCustomUserField();

        public string FieldDescription = "Description";
        /// <summary>
        /// FieldKey also serves as FieldTypeName, so it names the field in the factory and in the
        /// "{Key}" placeholder.
        /// </summary>
        public string FieldKey = "Key";

        public RtbCustomUserField()
        {
            // FieldValue is read lazily, so later changes to Value or FieldDescription show on the
            // next refresh; at construction Value is null, so the seed is "Description".
            ValueFunc = () => FieldValue;
            FieldProperty = new FieldProperty(this, CustomValueProperty);
            FieldProperty.SetValue(ValueFunc());
        }

        public override void CopyPropertiesFrom(Field fromField)
        {
            base.CopyPropertiesFrom(fromField);
            // The cast throws if fromField is not an RtbCustomUserField.
            var asCustom = (RtbCustomUserField)fromField;
            FieldDescription = asCustom.FieldDescription;
            FieldKey = asCustom.FieldKey;
            Value = asCustom.Value;
            FieldProperty.CopyPropertiesFrom(asCustom.FieldProperty);
        }

        public override string Description => FieldDescription;

        public override string FieldTypeName => FieldKey;

        public string Value { get; set; }

        /// <summary>
        /// When no value is set, this falls back to the description; for example, a null Value with
        /// FieldDescription "Project" displays "Project".
        /// </summary>
        public string FieldValue => Value ?? Description;
    }
}
