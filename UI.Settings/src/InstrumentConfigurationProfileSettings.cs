using GARSALIA.Core;
using GARSALIA.Instruments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UI.Localization;
using UI.Settings.Base;

namespace UI.Settings
{
    [Serializable]
    public class InstrumentConfigurationProfileSettings : OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>, IManuallySave, ISerializable
    {
        private ulong _fileSchema = 1;
        Dictionary<string, List<InstrumentActionPreset>> _presets;
        Dictionary<string, List<InstrumentAction>> _lastAppliedPresets;
        const int _codeSchema = 1;

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FileSchema", _fileSchema);
            info.AddValue("Presets", _presets);
            info.AddValue("LastAppliedPresets", _lastAppliedPresets);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected InstrumentConfigurationProfileSettings(SerializationInfo info, StreamingContext context)
        {
            // A missing key gives the matching fallback: schema 0, or an empty dictionary, so
            // neither dictionary is ever null after load.
            LoadDefaults();
            if (!info.GetValue("FileSchema", ref _fileSchema))
            {
                _fileSchema = 0;
            }

            if (!info.GetValue("Presets", ref _presets))
            {
                _presets = new Dictionary<string, List<InstrumentActionPreset>>();
            }

            if (!info.GetValue("LastAppliedPresets", ref _lastAppliedPresets))
            {
                _lastAppliedPresets = new Dictionary<string, List<InstrumentAction>>();
            }
        }

        /// <summary>
        /// Public ctor
        /// </summary>
        public InstrumentConfigurationProfileSettings()
        {
            _presets = new Dictionary<string, List<InstrumentActionPreset>>();
            _lastAppliedPresets = new Dictionary<string, List<InstrumentAction>>();
        }

        /// <summary>
        /// Contains failures or "canned events" for all presets related to a specific instrument.
        /// 
        /// <para>The key is the ModelID of the instrument that supports the list of InstrumentActionPresets as the value.</para>
        /// <para>The value contains the presets.</para>
        /// </summary>
        public Dictionary<string, List<InstrumentActionPreset>> InstrumentActionPresets
        {
            get { return _presets; }
            set { _presets = value; }
        }

        /// <summary>
        /// Build a list of default presets for a given <see cref="InstrumentAction"/>.
        /// </summary>
        /// <param name="action">An <see cref="InstrumentAction"/> to base the presets on.</param>
        /// <returns>A list of presets that are the result of inspecting and matching parameters in the <paramref name="action" />.</returns>
        static IEnumerable<InstrumentActionPreset> GetDefaultPresets(InstrumentAction action)
        {
            var defaultPresets = new List<InstrumentActionPreset>();

            // Only this action name produces built-in presets; any other action yields an empty
            // list.
            if (action.name == "Alrinor TScan Scanner Parameters")
            {
                var exposureIndex = action.parameters.FindIndex(p => p.name == "Exposure Time");
                var reflectionIndex = action.parameters.FindIndex(p => p.name == "Reflection Filter");

                // Copies the action, so the caller's action is never mutated. A missing reflection
                // mode throws.
                InstrumentAction getDefaultAction(InstrumentAction instrumentAction, double shutterVal, string reflectionVal)
                {
                    var outAction = instrumentAction.MakeCopy();
                    var newParams = outAction.parameters;

                    var shutterParam = newParams[exposureIndex] as ActionParamDoubleWithRange;
                    shutterParam.value = shutterVal;
                    var reflectionParam = newParams[reflectionIndex] as ActionParamStringList;
                    if (!reflectionParam.Modes.Any(m => m.value == reflectionVal))
                    {
                        throw new InvalidOperationException("Relection filter does not have mode specified!");
                    }
                    reflectionParam.SelectParam(reflectionVal);
                    return outAction;
                }

                // This is checked before any call to the helper, which indexes with these
                // positions.
                if (exposureIndex == -1 || reflectionIndex == -1)
                {
                    throw new InvalidOperationException("Could not find a matching parameter!");
                }
                // Four built-in presets as exposure time and reflection filter: Standard 1/Low,
                // Shiny_Bright 0.5/Medium, Dark 5/Low, Shiny_Dark 10/Medium.
                defaultPresets.Add(new InstrumentActionPreset(getDefaultAction(action, 1, "Low"), Strings.Standard, true));
                defaultPresets.Add(new InstrumentActionPreset(getDefaultAction(action, 0.5, "Medium"), Strings.Shiny_Bright, true));
                defaultPresets.Add(new InstrumentActionPreset(getDefaultAction(action, 5, "Low"), Strings.Dark, true));
                defaultPresets.Add(new InstrumentActionPreset(getDefaultAction(action, 10, "Medium"), Strings.Shiny_Dark, true));
            }

            return defaultPresets;
        }

        /// <summary>
        /// Get a list of <see cref="InstrumentActionPreset"/>s for a given <paramref name="modelID"/> or <see cref="InstrumentXAddIn.ModelId"/> and InstrumentActionType
        /// </summary>
        /// <param name="modelID">Identifier for a specific model of instrument. Ex. Alrinor T-Scan 5, Wenzel LH6565, ect.</param>
        /// <param name="action">The <see cref="InstrumentAction"/> that you want preset values from. Ex. Alrinor T-Scan 5's "Scanner Parameters" should include ExposureTime, ReflectionFilter, etc...</param>
        /// <returns>A list of current presets if there any exist. Where <see cref="InstrumentAction"/>s are good models for acceptable, named options.</returns>
        public List<InstrumentActionPreset> GetPresetsForModelID(string modelID, InstrumentAction action)
        {
            List<InstrumentActionPreset> retVal = new List<InstrumentActionPreset>();
            var defaultPresets = GetDefaultPresets(action);
            var currentPresets = defaultPresets.ToList();

            // Stored presets matching both ActionType and name are rebuilt on a copy of the given
            // action. Stored parameter values overwrite matching names, and names absent from the
            // action are dropped.
            if (InstrumentActionPresets.TryGetValue(modelID, out retVal))
            {
                var filteredPresets = retVal.Where(p => p.InstrumentAction.ActionType == action.ActionType && p.InstrumentAction.name == action.name).ToList();
                foreach (var preset in filteredPresets)
                {
                    var outAction = action.MakeCopy();
                    foreach (var parameter in preset.InstrumentAction.parameters)
                    {
                        var param = outAction.parameters.FirstOrDefault(p => p.name == parameter.name);
                        param?.SetEqualTo(parameter);
                    }
                    // This replaces the action on the stored preset object itself, so the
                    // dictionary entry is changed in memory.
                    preset.InstrumentAction = outAction;
                    // Relies on Equals, so a stored preset identical to a default is not listed
                    // twice; defaults always come first.
                    if (!currentPresets.Contains(preset))
                    {
                        currentPresets.Add(preset);
                    }

                }

            }
            return currentPresets;
        }

        /// <summary>
        /// Public method that adds a <see cref="InstrumentActionPreset"/> for a specific <paramref name="modelID"/>
        /// </summary>
        /// <param name="modelID">The ID of the instrument that we want to save a preset for.</param>
        /// <param name="preset">The preset to be saved.</param>
        public void AddActionPresetsForModelID(string modelID, InstrumentActionPreset preset, bool save = false)
        {
            List<InstrumentActionPreset> presets;
            if (InstrumentActionPresets.TryGetValue(modelID, out presets))
            {
                // Presets are matched by Name only, so saving under an existing name replaces that
                // entry in place, keeping its position.
                var ogPreset = presets.FirstOrDefault(p => p.Name == preset.Name);
                if (ogPreset == null)
                {
                    presets.Add(preset);
                }
                else
                {
                    int index = presets.IndexOf(ogPreset);
                    presets[index] = preset;

                }
            }
            else
            {
                // A model seen for the first time gets a new list holding just this preset.
                InstrumentActionPresets.Add(modelID, preset.YieldList());
            }
            if (save)
            {
                Save();
            }
        }

        /// <summary>
        /// Public method that removes a <see cref="InstrumentActionPreset"/> for a specific <paramref name="modelID"/>
        /// </summary>
        /// <param name="modelID">The ID of the instrument that we want to remove a preset for.</param>
        /// <param name="preset">The preset to be removed.</param>
        public void RemoveActionPresetsForModelID(string modelID, InstrumentActionPreset preset, bool save = false)
        {
            List<InstrumentActionPreset> presets;
            if (InstrumentActionPresets.TryGetValue(modelID, out presets))
            {
                // Removal uses Equals, so Name, action and IsDefault must all match; an unknown
                // model is ignored.
                presets.Remove(preset);
            }
            if (save)
            {
                Save();
            }
        }

        /// <summary>
        /// Contains the last applied preset for all instruments. 
        /// 
        /// <para>The <see cref="Dictionary{TKey,TValue}"/> key is the ModelID of the instrument being set.</para>
        /// <para>The <see cref="Dictionary{TKey,TValue}"/> value contains the <see cref="InstrumentAction"/> that was last <see cref="InstrumentXAddIn.SetInstrumentState(bool, InstrumentAction)"/> successfully with a <see cref="ResultState.WasSuccessful"/> <see cref="Result"/>.</para>
        /// </summary>
        public Dictionary<string, List<InstrumentAction>> LastAppliedPresets
        {
            get { return _lastAppliedPresets; }
            set { _lastAppliedPresets = value; }
        }

        /// <summary>
        /// Returns a list of <see cref="InstrumentAction"/> representing the last applied <paramref name="action" /> 
        /// with the parameters copied to the <paramref name="action" /> passed in
        /// or returns an empty list.
        /// </summary>
        /// <param name="modelID">ModelID of the instrument a <paramref name="action"/> had been applied to.</param>
        /// <param name="action">An action that we want to base the last applied action off of.</param>
        /// <returns>
        /// A list of InstrumentActions with the same ActionType, name and properties as the last applied action with the properties from 
        /// <paramref name="action"/> copied and passed. Will return an empty list if no preset exists.a
        /// </returns>
        public List<InstrumentAction> GetLastAppliedPresetsForModelID(string modelID, InstrumentAction action)
        {
            List<InstrumentAction> retVal = new List<InstrumentAction>();
            if (LastAppliedPresets.TryGetValue(modelID, out retVal))
            {
                var filteredPresets = retVal.Where(p => p.ActionType == action.ActionType && p.name == action.name).ToList();
                // The invariant is at most one entry per ActionType and name; duplicates throw
                // rather than pick one.
                if (filteredPresets.Count > 1)
                {
                    throw new ArgumentOutOfRangeException("Should only ever save one last applied InstrumentAction for the desired actionType!");
                }
                var outActions = new List<InstrumentAction>();
                foreach (var preset in filteredPresets)
                {
                    // Returns copies of the caller's action with stored values applied, never the
                    // stored objects; the result has zero or one items.
                    var outAction = action.MakeCopy();
                    outActions.Add(outAction);

                    foreach (var parameter in preset.parameters)
                    {
                        var param = outAction.parameters.FirstOrDefault(p => p.name == parameter.name);
                        param?.SetEqualTo(parameter);
                    }

                }
                return outActions;
            }
            return new List<InstrumentAction>();
        }

        /// <summary>
        /// Should be called anytime a user manually successfully sets an instrument's state via the UI.
        /// <para>Saves off the last applied preset for an instrument <paramref name="preset.ModelID"/>.
        /// <para>This will be applied to check toys of similar CharacteristicTypes if "AUTO" is selected.</para>
        /// </summary>
        /// <param name="modelID">The ModelID of the instrument that is being set.</param>
        /// <param name="preset">The instrument action applied to the instrument.</param>
        public void AddLastAppliedPresetsForModelID(string modelID, InstrumentAction preset)
        {
            List<InstrumentAction> presets;
            if (LastAppliedPresets.TryGetValue(modelID, out presets))
            {
                // Replaces by ActionType alone, not by name, so two actions of one type cannot
                // both be kept.
                var ogPreset = presets.FirstOrDefault(p => p.ActionType == preset.ActionType);
                if (ogPreset == null)
                {
                    presets.Add(preset);
                }
                else
                {
                    int index = presets.IndexOf(ogPreset);
                    presets[index] = preset;

                }
            }
            else
            {
                LastAppliedPresets.Add(modelID, preset.YieldList());
            }
            // Always saves, unlike the preset add and remove methods, where saving is optional.
            Save();
        }
        #region Settings Profile
        /// <summary>
        /// Schema of file on disk. Used to determine if the object needs to be upgraded.
        /// </summary>
        public override ulong FileSchema
        {
            get { return _fileSchema; }
            protected set { _fileSchema = value; }
        }

        /// <summary>
        /// Schema of file in code. Used to determine when the file needs to write changes.
        /// </summary>
        protected override ulong CodeSchema
        {
            get { return _codeSchema; }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Files from before schema 1, including those with no FileSchema key, are saved during
            // load.
            if (FileSchema < 1)
            {
                Save();
            }
            FileSchema = _codeSchema;
        }

        /// <summary>
        /// Sets instrument related settings to defaults
        /// </summary>
        public void LoadDefaults()
        {
        }
        #endregion
    }
}
