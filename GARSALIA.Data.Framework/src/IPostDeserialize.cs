/*
 * Declares one parameterless PostDeserialize method that implementers provide.
 */
namespace GARSALIA.Data.Framework
{
    public interface IPostDeserialize
    {
        void PostDeserialize();
    }
}
