using System;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.DisplayProperties
{
    /// <summary>
    /// One cell of the property panel: a label, whether it is shown and editable, and a refresh that
    /// re-reads the model (while InRefresh, value setters don't turn the change into a command).
    /// </summary>
    public abstract class DisplayProperty : RefreshableVmBase
    {
        /// <summary>What a cell shows when the selected items hold different values.</summary>
        public const char MultipleWatermarkChar = '*';

        public const string MultipleWatermark = "*";

        protected Func<string> _labelFunc;

        protected DisplayProperty(Func<string> label, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None)
        {
            _labelFunc = label;
            Tooltip = tooltip;
        }

        public string Label
        {
            get => _labelFunc?.Invoke();
            set
            {
                _labelFunc = () => value;
                RaisePropertyChanged(nameof(Label));
            }
        }

        public DisplayPropertyTooltip Tooltip { get; set; }

        /// <summary>Raised while a refresh writes model values into the cell.</summary>
        public bool InRefresh { get; set; }

        public Func<bool> EnabledCheck { get; set; }

        public Func<bool> VisibilityCheck { get; set; }

        public virtual bool IsEnabled
        {
            get => EnabledCheck?.Invoke() ?? true;
            set { }
        }

        public virtual bool IsVisible => VisibilityCheck?.Invoke() ?? true;

        private bool _representsDifferentValues;

        public virtual bool RepresentsDifferentValues
        {
            get => _representsDifferentValues;
            set
            {
                _representsDifferentValues = value;
                RaisePropertyChanged(nameof(RepresentsDifferentValues));
            }
        }

        /// <summary>The text an edit box holds while it has focus over differing values.</summary>
        public static string MultipleValuesText => string.Empty;

        public override void ProcessorRefresh()
        {
            InRefresh = true;
            try
            {
                OnRefresh();
                base.ProcessorRefresh();
            }
            finally
            {
                InRefresh = false;
            }
        }

        protected virtual void OnRefresh()
        {
            RaisePropertyChanged(nameof(Label));
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(IsVisible));
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            RaisePropertyChanged(nameof(Label));
        }

        /// <summary>A command made by a cell without a description of its own is named after the cell.</summary>
        protected internal void UpdateCommandDescriptionIfNeeded(ICommandBase command)
        {
            if (command != null && string.IsNullOrWhiteSpace(command.Description))
            {
                command.Description = Label;
            }
        }
    }

    /// <summary>A cell that stands for a model value of type T and makes a command when the user changes it.</summary>
    public abstract class DataValue<T> : DisplayProperty
    {
        protected DataValue(Func<string> label, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None)
            : base(label, tooltip)
        {
        }

        /// <summary>The value as the model holds it.</summary>
        public virtual T BuildingValue => default;

        public Func<ICommandBase> OnUserChanged { get; set; }

        public virtual bool HasFocus { get; set; }

        private bool _isReadOnly;

        public virtual bool IsReadOnly
        {
            get => _isReadOnly;
            protected set
            {
                _isReadOnly = value;
                RaisePropertyChanged(nameof(IsReadOnly));
            }
        }

        protected string _bindableText;

        public virtual string BindableText
        {
            get => _bindableText;
            set
            {
                _bindableText = value;
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        /// <summary>Reads the model; null while no source is set.</summary>
        public Func<T> DataSource { get; set; }
    }

    /// <summary>
    /// A cell the user edits: DataSource reads the model as TEdit (null: no value), MinValue/MaxValue
    /// bound the value, and a change becomes CommandWhenChanged(value), else OnUserChanged(). Cells
    /// that show units reach the facade's converter through Facade.
    /// </summary>
    public abstract class EditableDataValue<T, TEdit> : DataValue<T>
    {
        protected bool _trueReadOnly;

        protected EditableDataValue(Func<string> label, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None)
            : base(label, tooltip)
        {
        }

        protected EditableDataValue(Func<IFacade> facade, Func<string> label, DisplayPropertyTooltip tooltip, bool readOnly)
            : base(label, tooltip)
        {
            Facade = facade;
            _trueReadOnly = readOnly;
            IsReadOnly = readOnly;
        }

        public Func<IFacade> Facade { get; }

        protected virtual DisplayConverter Converter => Facade?.Invoke()?.Building?.Converter;

        // The building's formatter, not the (overridable) Converter's: the per-instrument values build their
        // converter from this formatter.
        protected virtual IDisplayFormatter DisplayFormatter => Facade?.Invoke()?.Building?.Converter?.DisplayFormatter;

        private Func<TEdit> _dataSource;

        public new Func<TEdit> DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                OnDataSourceSet();
            }
        }

        /// <summary>Runs when a source is set (a number cell reads its model then).</summary>
        protected virtual void OnDataSourceSet()
        {
        }

        /// <summary>The value in display units (what a slider or step works on).</summary>
        public virtual T RawDisplayValue => BuildingValue;

        /// <summary>The text of a number as typed (all its digits), or the empty-value text.</summary>
        public static string RawValueString(double? rawValue) => rawValue?.ToString("0.#############") ?? DisplayTypeBase.NullText;

        public bool HasDataSource => DataSource != null;

        public Func<T, ICommandBase> CommandWhenChanged { get; set; }

        /// <summary>Returns why a value may not be taken, or null when it may.</summary>
        public Func<T, string> ValidChange { get; set; }

        public virtual T MinValue { get; set; }

        public virtual T MaxValue { get; set; }

        private bool _displayValueIsInvalid;

        public bool DisplayValueIsInvalid
        {
            get => _displayValueIsInvalid;
            set
            {
                _displayValueIsInvalid = value;
                RaisePropertyChanged(nameof(DisplayValueIsInvalid));
            }
        }

        private string _invalidValueText;

        public string InvalidValueText
        {
            get => _invalidValueText;
            set
            {
                _invalidValueText = value;
                RaisePropertyChanged(nameof(InvalidValueText));
            }
        }

        /// <summary>Runs the command for a change the user made to the value given; a refresh makes none.</summary>
        protected void RunUserChange(T value)
        {
            if (InRefresh)
            {
                return;
            }
            var command = CommandWhenChanged != null ? CommandWhenChanged(value) : OnUserChanged?.Invoke();
            if (command == null)
            {
                return;
            }
            UpdateCommandDescriptionIfNeeded(command);
            command.Run();
        }
    }
}
