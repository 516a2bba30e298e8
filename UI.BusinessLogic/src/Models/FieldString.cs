/*
 * Defines named text fields, each with a key, a localized description and a string value, that
 * raise change notifications and field events. Field holds the key and the notification plumbing.
 * FieldString stores a settable value, fires FieldUpdated, and asks the facade to refresh its
 * TextValue display property when the value changes. The derived fields compute their value on
 * each read from the user name, page counters, current date or time, or the building's display
 * units. Event and facade references are not serialized; after deserialization they are recreated
 * or left null.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GARSALIA.Core;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Models
{
    [Serializable]
    public abstract class Field : INotifyPropertyChanged
    {
        [NonSerialized]
        private EventManager<FieldEvents> _eventManager;
        /// <summary>
        /// Created lazily because the non-serialized field is null after deserialization.
        /// </summary>
        public EventManager<FieldEvents> EventManager => _eventManager ?? (_eventManager = new EventManager<FieldEvents>(FieldEvents.Unused));

        public string Key { get; set; }
        /// <summary>
        /// For example, key Page gives {Page}.
        /// </summary>
        public string DisplayKey => '{' + Key + '}';
        public abstract string Description { get; set; }
        public bool Required { get; set; }
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName]string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Tells bindings to re-read Description, whose localized text depends on the current
        /// culture.
        /// </summary>
        public void OnCultureChanged()
        {
            RaisePropertyChanged(nameof(Description));
        }
    }

    [Serializable]
    public class FieldString : Field
    {
        private string _value;
        [NonSerialized]
        protected IFacade _facade;

        [NonSerialized]
        private TextValue _textValue;

        public override string Description { get; set; }

        public FieldString(IFacade facade)
        {
            _facade = facade;
        }

        public virtual string Value
        {
            get => _value;
            set
            {
                // An unchanged value fires no event and requests no refresh.
                if (value == _value)
                {
                    return;
                }
                _value = value;
                EventManager.Fire(FieldEvents.FieldUpdated);
                _facade?.RequestRefresh(TextValue);
            }
        }

        public TextValue TextValue
        {
            get
            {
                if (_textValue == null)
                {
                    // Built once on first use. It displays the stored _value rather than the
                    // virtual Value, and a user edit becomes a SetPropertyOrFieldCommand that
                    // writes the entered value through Value.
                    _textValue = new TextValue(() => _facade, () => Strings.Data_Field, DisplayPropertyTooltip.None) {DataSource = () => _value, OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, this.Yield(), nameof(Value), _textValue.BuildingValue)};
                }
                return _textValue;
            }
        }
    }

    [Serializable]
    public class UsernameField : FieldString
    {
        public override string Description => Strings.User_Name;

        public UsernameField(IFacade facade) : base(facade)
        {
            Key = "Username";
        }

        /// <summary>
        /// The getter is computed; a set still reaches the base setter, which stores _value without
        /// changing what this getter returns.
        /// </summary>
        public override string Value => Environment.UserName;
    }

    [Serializable]
    public class PageField : FieldString
    {
        public override string Description => Strings.Page_Number;
        public int Page { get; set; }

        public PageField(IFacade facade) : base(facade)
        {
            Key = "Page";
        }

        public override string Value => Page.ToString();
    }

    [Serializable]
    public class PageTotalField : FieldString
    {
        public override string Description => Strings.Page_Total;
        public int PageTotal { get; set; }

        public PageTotalField(IFacade facade) : base(facade)
        {
            Key = "PageTotal";
        }

        public override string Value => PageTotal.ToString();
    }

    [Serializable]
    public class DateField : FieldString
    {
        public override string Description => Strings.Date;
        /// <summary>
        /// Uses the standard format string in Format; d is the current culture's short date
        /// pattern.
        /// </summary>
        public override string Value => DateTime.Now.ToString(Format);

        public string Format { get; set; } = "d";

        public DateField(IFacade facade) : base(facade)
        {
            Key = "Date";
        }
    }

    [Serializable]
    public class TimeField : FieldString
    {
        public override string Description => Strings.Time;
        /// <summary>
        /// t is the current culture's short time pattern.
        /// </summary>
        public override string Value => DateTime.Now.ToString(Format);

        public string Format { get; set; } = "t";

        public TimeField(IFacade facade) : base(facade)
        {
            Key = "Time";
        }
    }

    [Serializable]
    public class LengthUnitsField : FieldString
    {
        public override string Description => Strings.Length_Units;
        /// <summary>
        /// Unknown when there is no facade or the chain yields null.
        /// </summary>
        public override string Value => _facade?.Building.Converter.DisplayFormatter.LengthUnits.GetLocalizationKey().Translate() ?? Strings.Unknown;

        public LengthUnitsField(IFacade facade) : base(facade)
        {
            Key = "LengthUnits";
        }
    }

    [Serializable]
    public class AngleUnitsField : FieldString
    {
        public override string Description => Strings.Angle_Units;
        public override string Value => _facade?.Building.Converter.DisplayFormatter.AngleUnits.GetLocalizationKey().Translate() ?? Strings.Unknown;

        public AngleUnitsField(IFacade facade) : base(facade)
        {
            Key = "AngleUnits";
        }
    }
}
