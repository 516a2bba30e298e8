/*
 * View model for a drift check. It adds an expanded Checks container and places the measurement
 * cycles and an add-check command in the DriftCheckChecks composite. The add command runs an
 * AddMeasurementCycleCommand for the facade and the check. ProcessorRefresh raises a change for
 * that command property after the base refresh, so bound buttons re-query it. Serialization adds
 * nothing beyond the base.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Input;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using Prism.Commands;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class DriftCheckViewModel : PointGroupMeasurementViewModel<DriftCheck>
    {
        [Container(Group.Checks, Group.None, MappingConstants.DefaultPriority, null, false, Order = 150)]
        public ContainerDetail ChecksContainer { get; } = new ContainerDetail { IsExpanded = true };

        protected DriftCheckViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override void ProcessorRefresh()
        {
            // drift checks need to notify when pointGroupCount property refreshes so delete/add buttons are enabled/disabled
            base.ProcessorRefresh();
            // Raised after the base refresh, so listeners see the already refreshed state.
            RaisePropertyChanged(nameof(OnAddCheck));
        }

        public override string IconResource => "DriftCheckIcon";

        public DriftCheckViewModel(DriftCheck check, IFacade facade) : base(check, facade)
        {
        }

        [Property(Group.Checks, false, 0, null, CompositeGroup.None, false, Composite = CompositeGroup.DriftCheckChecks)]
        public MeasurementCyclesBindable MeasurementCyclesBindable => MeasurementCycleViewModels;

        [Property(Group.Checks, false, 0, null, CompositeGroup.None, false, Composite = CompositeGroup.DriftCheckChecks)]
        public ICommand OnAddCheck => new DelegateCommand(
            async () =>
            {
                var command = new AddMeasurementCycleCommand(Facade, Toy);
                await command.Run();
            },
            () => true);
    }
}
