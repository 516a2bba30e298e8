using FennoVan.Communication.Messaging.Services;
using FennoVan.Communication.Messaging.Services.Sensors;

namespace FennoVan.Communication.Interfaces
{
    /// <summary>
    /// Visitor for service events.
    /// <para>Makes it types agnostic, i.e. we implement a method in this visitor and it automatically gets the correct message passed, without us having to ensure it. This means that we just have to change a name in the visitor and not 5 other places everytime we modify something.</para>
    /// <para>This visitor may not be used when handling the Load and Save events, since they are not typed.</para>
    /// </summary>
    public interface IServiceEventVisitor
    {
        // Services
        void Visit(ServiceEvent e);

        // Sensors
        void Visit(MeasurementPointEvent e);

        /// <summary>
        /// Sensor events for a point, a point group and a cloud each get their own overload.
        /// </summary>
        void Visit(MeasurementPointGroupEvent e);

        void Visit(MeasurementCloudEvent e);

        // ConnectionEvent not handled, since it's not a typed event and will be handled separately

        void Visit(CleanUpEvent e);

        /// <summary>
        /// Lifecycle events are listed here, but the class notes say Load and Save cannot go
        /// through this visitor.
        /// </summary>
        void Visit(ExitEvent e);

        void Visit(SaveEvent e);

        /// <summary>
        /// Initialization request handled through the same visitor.
        /// </summary>
        void Visit(InitializeEvent e);

        void Visit(LoadEvent e);
    }
}
