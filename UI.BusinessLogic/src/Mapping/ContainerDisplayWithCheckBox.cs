/*
 * Shows a container whose tri-state check box stands for the ContainerDetailWithCheckBox entries
 * among its Values, with IsChecked and OnCheckedDescription read from those entries through
 * Define. Setting IsChecked builds a BoolValue over all entries through the injected
 * IMultiWrapper, gets its change command for the new value, and runs that command on the thread
 * pool without waiting. IsEnabled is false from just before the command starts until it finishes
 * or fails. UpdatePropertyValues re-announces IsChecked after the base refresh so the box shows
 * the entries' current state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Mapping
{
    public class ContainerDisplayWithCheckBox : ContainerDisplay
    {
        /// <summary>
        /// Starts true; only the IsChecked setter switches it off and then back on.
        /// </summary>
        private bool _isEnabled = true;

        public ContainerDisplayWithCheckBox(object item, PropertyInfo info, ContainerAttribute definition) : base(item, info, definition)
        {
        }

        private IEnumerable<ContainerDetailWithCheckBox> RealValues => Values.OfType<ContainerDetailWithCheckBox>();

        public string OnCheckedDescription
        {
            get => RealValues.Define(v => v.OnCheckedDescription, false);
            // Assignments are ignored; the text always comes from the entries.
            set { }
        }

        public bool? IsChecked
        {
            get => RealValues.Define(v => v.IsChecked.DisplayValue, false);
            set
            {
                var injected = IoC.Current.Container.GetInstance<IMultiWrapper>();
                var first = RealValues.FirstOrDefault();
                if (first != null)
                {
                    var boolVal = injected.Factory((IFacade)null, typeof(ContainerDetailWithCheckBox).GetProperty(nameof(ContainerDetailWithCheckBox.IsChecked)),
                        new GARSALIA.Core.GarsaliaThreadSafeList<object>(RealValues), () => GarsaliaLightVmBase.Injector.GetInstance<IFacade>().PropertyPanelViewModel) as BoolValue;
                    // A null value is sent to the command as false.
                    var cmd = boolVal.CommandWhenChanged(value ?? false);
                    cmd.Facade = GarsaliaLightVmBase.Injector.GetInstance<IFacade>();
                    // Switched off on the calling thread before the task starts, so the disabled
                    // state is announced before the command runs.
                    IsEnabled = false;
                    // Not awaited: the setter returns at once, and an exception from Run is only
                    // written to the trace.
                    Task.Run(async () =>
                    {
                        try
                        {
                            await cmd.Run();
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError(ex.ToString());
                        }
                        finally
                        {
                            // Runs on the thread-pool thread after the command completes,
                            // whether or not Run throws.
                            IsEnabled = true;
                        }
                    });
                }
                // Raised right away, even with no entries, so the displayed value is re-read from
                // the entries before the command has necessarily finished.
                RaisePropertyChanged(nameof(IsChecked));
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // Setting the current value raises no notification.
                if (_isEnabled == value) return;

                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public override void UpdatePropertyValues()
        {
            base.UpdatePropertyValues();
            RaisePropertyChanged(nameof(IsChecked));
        }
    }
}
