/*
 * Generic query request that runs Getter at its turn in the pane's queue and keeps the value in
 * Result; PropName serves only the log text.
 */
using System;

namespace GARSALIA.GraphicsPanes
{
    internal class PropertyGetRequest<T> : FuncRequest
    {
        public string PropName { get; set; }
        public Func<T> Getter { get; set; }
        public T Result { get; private set; }

        public PropertyGetRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override string ToString()
        {
            return base.ToString() + ", " + PropName;
        }

        public override void ProcessRequest()
        {
            if (Getter != null)
            {
                Result = Getter();
            }
            else
            {
                // With no Getter, Result is default(T); for example, 0 for int or null for a
                // reference type.
                Result = default(T);
            }
        }
    }
}
