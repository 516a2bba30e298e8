/*
 * Holds a list of named options, each an ActionParamString with its own selected flag. AddMode
 * appends options and SelectParam marks the ones whose text matches. GetSelected, GetSelectedParam
 * and GetModeByName look entries up by scanning the list from the start. SetEqualTo merges another
 * list's options into this one by text rather than replacing the list, and the list and default
 * are saved under "modes" and "defaultValue".
 */
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Instruments
{
    [System.Serializable]
    public class ActionParamStringList : InstrumentActionParameter, ISerializable
    {
        public readonly string defaultValue;
        /// <summary>
        /// Returns the live list, so callers can add or reorder entries without going through
        /// AddMode.
        /// </summary>
        public List<ActionParamString> Modes { get { return modes; } }
        List<ActionParamString> modes = new List<ActionParamString>();

        public ActionParamStringList(string _name, string _defaultValue) : base (_name)
        {
            defaultValue = _defaultValue;
        }

        /// <summary>
        /// The new object's list starts empty, so SetEqualTo here appends a copy of every source
        /// option.
        /// </summary>
        public ActionParamStringList(ActionParamStringList source) : base(source)
        {
            this.defaultValue = source.defaultValue;
            this.SetEqualTo(source);
        }

        /// <summary>
        /// Duplicates are not rejected: a second option with the same text is appended, though
        /// lookups by name return only the first.
        /// </summary>
        public void AddMode(string name, bool selected = false)
        {
            modes.Add(new ActionParamString(name, selected));
        }

        /// <summary>
        /// Returns the first selected option. When none is selected it returns a new "Not Set"
        /// option that is not in the list, so changes to it have no effect here, and defaultValue
        /// is not used for this fallback.
        /// </summary>
        public ActionParamString GetSelected()
        {
        foreach (ActionParamString param in modes)
            {
                if (param.selected)
                    return param;
            }

            return new ActionParamString("Not Set");
        }

        /// <summary>
        /// Marks every option whose text equals _modeStrg, clears all others and returns whether
        /// any matched. An unknown name leaves nothing selected and returns false.
        /// </summary>
        public bool SelectParam(string _modeStrg)
        {
            bool found = false;
            foreach (ActionParamString param in modes)
            {
                if (param.value == _modeStrg)
                {
                    param.selected = true;
                    found = true;
                }
                else
                    param.selected = false;
            }
            return found;
        }

        /// <summary>
        /// Works like GetSelected but reports a miss by returning false and setting selected to
        /// null, instead of returning a placeholder.
        /// </summary>
        public bool GetSelectedParam(ref ActionParamString selected)
        {
        foreach (ActionParamString param in modes)
            {
                if (param.selected)
                  {
                       selected = param;
                    return true;

                  }
            }

            selected = null;
            return false;
        }

        /// <summary>
        /// Uses an exact, case-sensitive match on value and returns null when no option matches.
        /// </summary>
        public ActionParamString GetModeByName(string _name)
        {
            foreach (ActionParamString param in modes)
            {
                if (param.value == _name)
                    return param;
            }
            return null;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;
            var source = obj as ActionParamStringList;
            if (source == null)
                return false;

            // Options must match in order, by both text and selection.
            return this.defaultValue == source.defaultValue && modes.SequenceEqual(source.modes);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Merges rather than replaces. Options already here with the same text take the source's
        /// selected flag, new ones are appended as copies, and options absent from the source are
        /// kept with their flags. For example, [A selected, B] merged with a source of [B selected,
        /// C] gives [A selected, B selected, C].
        /// </summary>
        public override void SetEqualTo(InstrumentActionParameter input)
        {
            ActionParamStringList source = input as ActionParamStringList;
            if (source == null)
                return;

            base.SetEqualTo(input);
            foreach (var item in source.modes)
            {
                var testItem = GetModeByName(item.value);
                if (testItem != null)
                {
                    testItem.selected = item.selected;
                }
                else
                {
                    modes.Add(item.MakeCopy());
                }
            }
            
        }
        #region ISerializable Member Functions
        /// <summary>
        /// If "modes" is missing, the throw also skips defaultValue, leaving an empty list and a
        /// null default.
        /// </summary>
        protected ActionParamStringList(System.Runtime.Serialization.SerializationInfo info,
                                         System.Runtime.Serialization.StreamingContext context)
                                : base(info, context)
        {
            // reset (restore) values
            try
            {
                modes = (List<ActionParamString>)info.GetValue("modes", typeof(List<ActionParamString>));
                defaultValue = (string)info.GetValue("defaultValue", typeof(string));
            }
            catch {
                // File is an older version, just use defaults
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                           System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("modes", modes);
            info.AddValue("defaultValue", defaultValue);
        }
        #endregion

        public override void TraceOut()
        {
            base.TraceOut();
            foreach (var item in modes)
                item.TraceOut();
        }
    }
}
