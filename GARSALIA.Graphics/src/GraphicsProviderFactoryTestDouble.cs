/*
 * Factory whose GetNewInstance builds a new GraphicsProviderTestDouble on each call, passing its
 * three arguments straight to the constructor.
 */
namespace GARSALIA.Graphics
{
  public class GraphicsProviderFactoryTestDouble : IGraphicsProviderFactory
  {
    public IGraphicsProvider GetNewInstance(object attachPoint, IGraphicsContainer container,
                                                         object updateLockObj)
    {
      return new GraphicsProviderTestDouble(attachPoint, container, updateLockObj);
    }
  }
}
