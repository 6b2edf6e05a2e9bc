/*
 * Manager that returns contexts by type and reports and signals whether it has loaded, alongside a
 * name-only context metadata contract.
 */
using System;

namespace MELVOLIN.Common.Framework
{
    public interface IContextManager
    {
        T GetContext<T>()
            where T : class, IContext;

        bool IsLoaded { get; }

        event EventHandler Loaded;
        void Initialize();
    }

    public interface IContextMetadata
    {
        string Name { get; }
    }
}
