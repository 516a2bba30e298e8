/*
 * Action request that removes every graphics entity tracked for one object, then clears the pane's
 * record for it. A null object, or one with no tracked entity set, leaves the scene unchanged.
 */
using GARSALIA.Core;

namespace GARSALIA.GraphicsPanes
{
    internal class RemoveGraphicsForObjectRequest : ActionRequest
    {
        public object Ob { get; set; }

        public RemoveGraphicsForObjectRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override string ToString()
        {
            return base.ToString() + $", {Ob?.GetType().Name ?? "null"}";
        }

        public override bool DoesRequestPassObjectFilter()
        {
            return Pane.DoesObjectPassFilter(Ob);
        }

        public override void ProcessRequest()
        {
            if (Ob == null)
                return;

            var entitySet = Pane.GetTrackedGraphicsEntitiesForObject(Ob);
            if (entitySet != null)
            {
                foreach (var graphics in entitySet.GetAllEntities())
                {
                    graphics.Remove();
                }
                // The record is cleared only when a set existed, after each of its entities has
                // been removed.
                Pane.ClearTrackedGraphicsEntitiesForObject(Ob);
            }
        }
    }
}
