/*
 * Declares a parameterless initializer that reports progress as string messages through an event.
 */
namespace MELVOLIN.Common.Framework
{
    public delegate void UpdateInitializingStates(string message);
    public interface IApplicationInitializer : IInitializer
    {
        event UpdateInitializingStates UpdateInitializingStates;
        void Initialize();
    }
}
