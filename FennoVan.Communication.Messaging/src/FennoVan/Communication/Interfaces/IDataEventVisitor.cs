using LanreFen.FennoVan.Core.Interfaces;
using FennoVan.Communication.Messaging.Data;

namespace FennoVan.Communication.Interfaces
{
    /// <summary>
    /// Visitor for data events.
    /// <para>Makes it types agnostic, i.e. we implement a method in this visitor and it automatically gets the correct message passed, without us having to ensure it. This means that we just have to change a name in the visitor and not 5 other places everytime we modify something.</para>
    /// </summary>
    public interface IDataEventVisitor<out TResult>
    {
        /// <summary>
        /// Fallback overload for data events that have no more specific overload.
        /// </summary>
        TResult Visit(DataEvent e);
        TResult Visit(DebugStateChangedEvent e);
        TResult Visit(ExecutionStateChangedEvent e);
        TResult Visit(FaceChangedEvent e);
        /// <summary>
        /// Overloads are chosen at compile time by static type, so each concrete event must call
        /// Visit on itself for the right one to run.
        /// </summary>
        TResult Visit(ItemCreatedEvent e);
        TResult Visit(ItemDeletedEvent e);
        TResult Visit(ListClearedEvent e);
        TResult Visit(ListItemAddedEvent e);
        TResult Visit(ListItemRemovedEvent e);
        TResult Visit(ListItemInsertedEvent e);
        TResult Visit(ListItemSetEvent e);
        TResult Visit(ListItemMovedEvent e);
        TResult Visit(ListRangeAddedEvent e);
        TResult Visit(ListRangeInsertedEvent e);
        /// <summary>
        /// DependencyChanged has no Event suffix, unlike the other types here.
        /// </summary>
        TResult Visit(DependencyChanged e);
        TResult Visit(PointRangeAddedEvent e);
        TResult Visit(PropertyChangedEvent e);
        /// <summary>
        /// TResult is covariant (out), so a visitor returning a derived type can be used where a
        /// base result is expected.
        /// </summary>
        TResult Visit(TransformChangedEvent e);
    }
}
