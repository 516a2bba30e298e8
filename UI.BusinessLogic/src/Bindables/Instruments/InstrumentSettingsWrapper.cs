/*
 * Turns setting names into bindable items, each with a translated Name and a command that hands
 * the raw name back to a caller-supplied action. CreateSettingsWrappers builds one item per name,
 * all sharing the same action.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class InstrumentSettingsWrapper : RefreshableVmBase
    {
        private readonly string _setting;
        private readonly Action<string> _setSettings;

        public InstrumentSettingsWrapper(string setting, Action<string> setSettings)
        {
            _setting = setting;
            _setSettings = setSettings;
        }

        public string Name => _setting.Translate();

        /// <summary>
        /// A new DelegateCommand is built on each read; the action runs on a thread-pool task, so
        /// the command returns before the setting is applied.
        /// </summary>
        public ICommand SetSetting => new DelegateCommand(() =>
                                                              {
                                                                  Task.Run(() =>
                                                                               {
                                                                                   _setSettings.Invoke(_setting);
                                                                               });
                                                              });

        public static List<InstrumentSettingsWrapper> CreateSettingsWrappers(List<string> settings, Action<string> setSettings)
        {
            var wrappers = new List<InstrumentSettingsWrapper>();
            
            // A null list yields an empty list rather than null.
            if (settings != null)
            {
                foreach (var setting in settings)
                {
                    wrappers.Add(new InstrumentSettingsWrapper(setting, setSettings));
                }
            }

            return wrappers;
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            // Name translates on every get, so raising the change is enough to show the new
            // language.
            RaisePropertyChanged("Name");
        }
    }
}
