/*
 * Shows a container that drops its text Name property and instead exposes a single delete command
 * and delete description, both taken from the ContainerDetailWithDelete entries among its Values.
 * Executing the command builds a ButtonValue through the injected IMultiWrapper over all those
 * entries and runs its execute command. Whether the command can run is combined through Define
 * from each entry's own OnDelete command. Both the data-context hook and UpdatePropertyValues
 * re-raise CanExecuteChanged, so the button's state follows the current entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.Injection;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Mapping
{
    public class ActualNominalContainerDisplay : ContainerDisplay
    {
        /// <summary>
        /// Created lazily by the OnDeleted getter, so it stays null until first read and the
        /// null-conditional raise in the data-context hook does nothing before then.
        /// </summary>
        private DelegateCommand _onDeleted;

        public ActualNominalContainerDisplay(object item, PropertyInfo info, ContainerAttribute definition) : base(item, info, definition)
        {
        }

        public override void InsertProperty(PropertyDisplay prop)
        {
            if (prop.Property.Name == "Name" && prop.Property.PropertyType == typeof(ITextValue))
            {
                // Skip the Name property get, our deleteactc/deletenomi will act as show/hide toggle in the UI
                return;
            }
            base.InsertProperty(prop);
        }

        protected override void OnPropertyPreparedDataContextChanged()
        {
            base.OnPropertyPreparedDataContextChanged();
            _onDeleted?.RaiseCanExecuteChangedOnUi();
            // DeleteDescription has no backing field and is recomputed from the entries on every
            // read, so it must be re-announced whenever the data context changes.
            RaisePropertyChanged(nameof(DeleteDescription));
        }

        /// <summary>
        /// Filters Values by type, so detail entries of any other kind are ignored by both the
        /// command and the description.
        /// </summary>
        private IEnumerable<ContainerDetailWithDelete> RealValues => Values.OfType<ContainerDetailWithDelete>();

        public DelegateCommand OnDeleted => _onDeleted ?? (_onDeleted = new DelegateCommand(
                    () =>
                    {
                        var injected = IoC.Current.Container.GetInstance<IMultiWrapper>();
                        var first = RealValues.FirstOrDefault();
                        // With no delete entries, executing the command does nothing.
                        if (first != null)
                        {
                            (injected
                                .Factory((IFacade)null, typeof(ContainerDetailWithDelete).GetProperty(nameof(ContainerDetailWithDelete.OnDelete)), new GARSALIA.Core.GarsaliaThreadSafeList<object>(RealValues),
                                    () => ViewModels.Base.GarsaliaLightVmBase.Injector.GetInstance<IFacade>()?.PropertyPanelViewModel) as ButtonValue).ExecuteCommand.Execute(null);
                        }
                    },
                    () => RealValues.Define(v => v.OnDelete.ExecuteCommand.CanExecute(null), false))
                {

                });
        public string DeleteDescription
        {
            get => RealValues.Define(v => v.DeleteDescription, false);
            // Assignments are ignored; the text always comes from the entries.
            set { }
        }

        public override void UpdatePropertyValues()
        {
            base.UpdatePropertyValues();
            // Reading OnDeleted here creates the command if it does not exist yet, so the raise is
            // never skipped.
            OnDeleted.RaiseCanExecuteChangedOnUi();
        }
    }
}
