/*
 * Dialog model that edits the normal direction of several physical toys at once. The constructor
 * merges each toy's direction display property into one MultiUnitVectorValue. A user change to it
 * issues one SetDirectionOrPointNormalCommand for all the toys. Changes go through an
 * OperationGrouper: Apply accepts them and closes, while Cancel and window closing cancel them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables.Components
{
    public class EditNormalVectorViewModel : ViewBoss
    {
        private IFacade _facade;
        private System.Func<string> _title;
        private OperationGrouper _operationGrouper;
        private List<IPhysicalToyViewModel> _ptToyVms = new List<IPhysicalToyViewModel>();

        [Refreshable] public UnitVectorValue TempUnitVectorValue { get; }
        
        public EditNormalVectorViewModel(IFacade facade, IEnumerable<IPhysicalToyViewModel> vms, System.Func<IMultiPanel> panel, System.Func<string> title) : base(new WindowParameters(null, true, null, true, true), null, true, true, true, true, null)
        {
            _facade = facade;
            _title = title;
            // The title delegate is called once here to name the grouper, while Title calls it
            // again each time it is read.
            _operationGrouper = new OperationGrouper(facade, title());
            _ptToyVms = vms.ToList();

            var unitVectorValues = _ptToyVms.Select(t => t.GetDirectionDisplayProperty()).ToList();
            TempUnitVectorValue = new MultiUnitVectorValue(facade, unitVectorValues, null, panel);

            // The command covers every toy gathered at construction and uses the vector's
            // building-unit value.
            TempUnitVectorValue.OnUserChanged = () => new SetDirectionOrPointNormalCommand(Facade, _ptToyVms.Select(v => ((IExposeToy)v).GetToy() as GARSALIA.Data.Metrology.PhysicalToy).ToList(), TempUnitVectorValue.BuildingValue);

            TempUnitVectorValue.HasFocus = true;
        }

        /// <summary>
        /// The vector's own apply runs first so its change is issued before the grouped operations
        /// are accepted.
        /// </summary>
        public ICommand OnApply => new DelegateCommand(async () =>
        {
            TempUnitVectorValue.OnApply.Execute(null);
            await _operationGrouper.Accept(true, true);

            ForceClose();
        });
        public ICommand OnCancel => new DelegateCommand(async () => { await _operationGrouper.CancelChanges(); ForceClose(); });

        public override bool Closing()
        {
            // The cancel task is not awaited before returning the base result.
            _operationGrouper.CancelChanges();
            return base.Closing();
        }

        /// <summary>
        /// Falls back to Strings.Edit_Normal when there is no title delegate or it returns null.
        /// </summary>
        public override string Title => _title?.Invoke() ?? Strings.Edit_Normal;
    }
}
