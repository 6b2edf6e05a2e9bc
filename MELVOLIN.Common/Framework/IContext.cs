/*
 * Context that exposes its owning manager and raises an event once loaded.
 */
using System;

namespace MELVOLIN.Common.Framework
{
    public interface IContext : IContextInitializer
    {
        IContextManager Owner { get; }

        event EventHandler Loaded;
    }
}
