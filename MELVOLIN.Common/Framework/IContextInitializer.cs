/*
 * Initializer whose setup receives the context manager it works with.
 */
namespace MELVOLIN.Common.Framework
{
    public interface IContextInitializer : IInitializer
    {
        void Initialize(IContextManager contextManager);
    }
}
