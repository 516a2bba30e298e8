/*
 * Generic action request that applies PropValue through Setter at its turn in the queue and
 * requires a scene update; a null Setter makes processing a no-op.
 */
using System;

namespace GARSALIA.GraphicsPanes
{
    internal class PropertySetRequest<T> : ActionRequest
    {
        public string PropName { get; set; }
        public Action<T> Setter { get; set; }
        public T PropValue { get; set; }

        public PropertySetRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override string ToString()
        {
            return base.ToString() + ", " + PropName;
        }

        public override void ProcessRequest()
        {
            Setter?.Invoke(PropValue);
        }
    }
}
