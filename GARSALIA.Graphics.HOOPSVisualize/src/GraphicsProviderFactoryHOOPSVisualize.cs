/*
 * Exposes HOOPSGraphicsProvider to composition as a shared IGraphicsProviderFactory, so each
 * GetNewInstance call builds a new provider from the given arguments.
 */
using System.Composition;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    [Export(typeof(IGraphicsProviderFactory))]
    [Shared]
    public class GraphicsProviderFactoryHOOPSVisualize : IGraphicsProviderFactory
    {
        public IGraphicsProvider GetNewInstance(object attachPoint, IGraphicsContainer container, object updateLockObj)
        {
            return new HOOPSGraphicsProvider(attachPoint, container, updateLockObj);
        }
    }
}
