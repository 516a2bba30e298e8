/*
 * Named, serializable snapshot of an instrument action, with a flag that marks built-in presets.
 * Only the name and the action are written, so a deserialized preset always has IsDefault false.
 * Equals compares the name, the action and the flag.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Instruments;
using UI.Interfaces.Data;

namespace UI.Settings
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{Name}, action: {_action}")]
    public class InstrumentActionPreset : ISerializable, IInstrumentActionPreset
    {
        private InstrumentAction _action;
        private string _name;

        public InstrumentAction InstrumentAction
        {
            get { return _action; }
            set { _action = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Get-only, and set only by the public constructor.
        /// </summary>
        public bool IsDefault { get; }

        public InstrumentActionPreset(InstrumentAction action, string presetName, bool isDefault = false)
        {
            _action = action;
            Name = presetName;
            IsDefault = isDefault;
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("PresetName", _name);
            info.AddValue("InstrumentAction", _action);
        }

        protected InstrumentActionPreset(SerializationInfo info, StreamingContext context)
        {
            // Reads back the two entries that GetObjectData writes, under the same names.
            info.GetValue("PresetName", ref _name);
            info.GetValue("InstrumentAction", ref _action);
        }

        public override bool Equals(object obj)
        {
            // A null or non-preset argument compares unequal, and actions are compared with
            // InstrumentAction's != operator.
            InstrumentActionPreset preset = obj as InstrumentActionPreset;
            if (preset != null)
            {
                if (preset.Name != Name)
                    return false;
                if (preset.InstrumentAction != InstrumentAction)
                    return false;
                if (preset.IsDefault != IsDefault)
                    return false;
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines only the name and action hashes; presets that are equal under Equals share
            // both, so they hash alike.
            return Name.GetHashCode() ^ InstrumentAction.GetHashCode();
        }
    }
}
